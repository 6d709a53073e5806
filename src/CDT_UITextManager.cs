/*
 * Holds the UI text table, with text, English text and a language table URL per ID, in a
 * dictionary keyed by the ID column's text. The singleton's static initializer parses the bundled
 * xmlData/DT_UIText resource at once, so a failure there appears as a TypeInitializationException
 * on first use of Instance. The other Load overloads re-read from a file under the data root
 * (optionally Rijndael-decrypted), a stream or a reader. All of them end in Load(DataTable), which
 * clears and refills the shared dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

using UnityEngine;

// Table class info
public class DT_UIText_Info
{
    /// <summary>
    /// Filled from columns 0 to 3 of each row by Load(DataTable).
    /// </summary>
    public int     m_ID;
    public string  m_Text;
    public string  m_Text_ENG;
    public string  m_LanguageTableUrl;
}

public sealed class CDT_UITextManager 
{
    /// <summary>
    /// Keys are column 0 text as written, so GetInfo(int) finds a row only when that text equals
    /// the int's plain ToString form.
    /// </summary>
    private Dictionary<string, DT_UIText_Info> m_Table = new Dictionary<string, DT_UIText_Info>();
    /// <summary>
    /// Stays empty until the parameterless Load runs.
    /// </summary>
    private string m_xmlPath = string.Empty;

    #region Singleton object
    private static readonly CDT_UITextManager instance = new CDT_UITextManager(true);

    private CDT_UITextManager(bool isDataLoad = true)
    {
		if( isDataLoad ) LoadAsset();
    }

    public static CDT_UITextManager Instance
    {
        get { return instance; }
    }
    #endregion

    public int GetInfoSize()
    {
        return this.m_Table.Count;
    }

    public string GetXMLPath()
    {   
        return this.m_xmlPath;
    }

    public DT_UIText_Info GetInfo(int Id)
    {
        if (this.m_Table.ContainsKey(Id.ToString()))
        {
            return this.m_Table[Id.ToString()];
        }
        else
        {
            return null;
        }
    }

    public DT_UIText_Info GetInfo( string Id )
    {
		if (this.m_Table.ContainsKey(Id))
        {
            return this.m_Table[Id];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// A negative Index passes this check and ElementAt throws ArgumentOutOfRangeException; lookups
    /// walk the dictionary from the start.
    /// </summary>
    public DT_UIText_Info GetInfoByIndex(int Index)
    {
        if (this.m_Table.Count > Index)
        {
            return this.m_Table.ElementAt(Index).Value;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Hands out the live dictionary, which the next Load clears.
    /// </summary>
    public Dictionary<string, DT_UIText_Info> GetInfos()
    {
        return this.m_Table;
    }

    public void LoadAsset()
    {
        DataSet dataSet = new DataSet();

        // Resources.Load returns null for a missing asset, which makes the next line throw.
        TextAsset textAsset = (TextAsset)Resources.Load("xmlData/DT_UIText",typeof(TextAsset)); 

        StringReader sr = new StringReader(textAsset.text);

        dataSet.ReadXml(sr, XmlReadMode.Auto);

        if (dataSet.Tables.Count == 0)
        {
            return;
        }

        Load(dataSet.Tables[0]);
    }

    public void Load()
    {
        DataSet dataSet = new DataSet();
        dataSet.EnforceConstraints = false;

        this.m_xmlPath = CDataManagerNavigator.Instance.g_szRootPath + "/Resources/xmlData/DT_UIText.xml";

        if( CDataManagerNavigator.Instance.g_bIsEncoding ) 
        {
          FileStream fileStream = new FileStream(this.m_xmlPath, FileMode.Open, FileAccess.Read);
          byte[] key = new byte[32];
          byte[] IV  = new byte[16];
          // The key is the file name's UTF-8 bytes cut or zero-padded to 32 bytes, and the IV
          // reuses the first 16; the file must be encrypted the same way.
          byte[] fileKeySrc = Encoding.UTF8.GetBytes(Path.GetFileNameWithoutExtension(this.m_xmlPath).ToCharArray());
          Array.Clear(key, 0, key.Length);
          Array.Copy(fileKeySrc, key, fileKeySrc.Length > key.Length ? key.Length : fileKeySrc.Length);
          Array.Copy(key, IV, IV.Length);
  
          RijndaelManaged RMCrypto = new RijndaelManaged();
          ICryptoTransform desDecrypt = RMCrypto.CreateDecryptor(key, IV);
          CryptoStream encryptStream = new CryptoStream(fileStream, desDecrypt, CryptoStreamMode.Read);
      
          // The file is closed even if decryption or parsing throws.
          try
          {
            dataSet.ReadXml(encryptStream);
          }
          finally
          {
            fileStream.Close();
          }
      
        } else  dataSet.ReadXml(this.m_xmlPath);

        // Turning constraints on validates the read data and throws ConstraintException on a
        // violation.
        dataSet.EnforceConstraints = true;
        if (dataSet.Tables.Count == 0)
        {
            return;
        }

        Load(dataSet.Tables[0]);
    }

     public void Load(Stream s)
    {
        DataSet dataSet = new DataSet();
        dataSet.EnforceConstraints = false;
        dataSet.ReadXml(s);
        dataSet.EnforceConstraints = true;

        // There is no empty check, so input without a table throws IndexOutOfRangeException here.
        Load(dataSet.Tables[0]);
    }

    public void Load(TextReader tr)
    {
        DataSet dataSet = new DataSet();
        dataSet.EnforceConstraints = false;
        dataSet.ReadXml(tr);
        dataSet.EnforceConstraints = true;

        Load(dataSet.Tables[0]);
    }

    public void Load( XmlReader rd )
    {
        DataSet dataSet = new DataSet();
        dataSet.EnforceConstraints = false;
        dataSet.ReadXml(rd);
        dataSet.EnforceConstraints = true;

        Load(dataSet.Tables[0]);
    }

    public void Load(DataTable dt)
    {
        //Clear table datas and DataManager did not clear on Scene changing (singleton datamanager)
        this.m_Table.Clear();

        // The table is already cleared, so a bad ID (FormatException) or a duplicate ID
        // (ArgumentException) leaves only the earlier rows.
        foreach (DataRow row in dt.Rows)
        {
            DT_UIText_Info  element=new DT_UIText_Info();

            element.m_ID= Convert.ToInt32(row[0].ToString());
            
            // An empty cell (DBNull) becomes an empty string through ToString.
            element.m_Text= row[1].ToString();
            
            element.m_Text_ENG= row[2].ToString();
            
            element.m_LanguageTableUrl= row[3].ToString();
            
            this.m_Table.Add(row[0].ToString(), element);
        }
    }
}
