/*
 * Holds the shop theme price table as a dictionary keyed by each row's ID text. The singleton is
 * created by a static initializer that at once parses the bundled xmlData/DT_Shop_Theme resource,
 * so any failure there appears as a TypeInitializationException on first use of Instance. The Load
 * overloads re-read the data from a file under the data root, optionally Rijndael-decrypted, or
 * from a stream or reader. Each path ends in Load(DataTable), which clears and refills the one
 * shared dictionary.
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
public class DT_Shop_Theme_Info
{
    /// <summary>
    /// Filled from columns 0 and 1 of each row by Load(DataTable).
    /// </summary>
    public int     m_ID;
    public int     m_ThemePrice;
}

public sealed class CDT_Shop_ThemeManager 
{
    /// <summary>
    /// Keyed by column 0 text exactly as written, so GetInfo(int) misses IDs written with leading
    /// zeros or spaces.
    /// </summary>
    private Dictionary<string, DT_Shop_Theme_Info> m_Table = new Dictionary<string, DT_Shop_Theme_Info>();
    /// <summary>
    /// Empty until the parameterless Load sets it.
    /// </summary>
    private string m_xmlPath = string.Empty;

    #region Singleton object
    private static readonly CDT_Shop_ThemeManager instance = new CDT_Shop_ThemeManager(true);

    private CDT_Shop_ThemeManager(bool isDataLoad = true)
    {
		if( isDataLoad ) LoadAsset();
    }

    public static CDT_Shop_ThemeManager Instance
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

    public DT_Shop_Theme_Info GetInfo(int Id)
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

    public DT_Shop_Theme_Info GetInfo( string Id )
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
    /// A negative Index slips past the count check and makes ElementAt throw; each call enumerates
    /// from the start.
    /// </summary>
    public DT_Shop_Theme_Info GetInfoByIndex(int Index)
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
    /// The live dictionary is returned, and the next Load clears it under the caller.
    /// </summary>
    public Dictionary<string, DT_Shop_Theme_Info> GetInfos()
    {
        return this.m_Table;
    }

    public void LoadAsset()
    {
        DataSet dataSet = new DataSet();

        // A missing asset yields null here, and the next line then throws.
        TextAsset textAsset = (TextAsset)Resources.Load("xmlData/DT_Shop_Theme",typeof(TextAsset)); 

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

        this.m_xmlPath = CDataManagerNavigator.Instance.g_szRootPath + "/Resources/xmlData/DT_Shop_Theme.xml";

        if( CDataManagerNavigator.Instance.g_bIsEncoding ) 
        {
          FileStream fileStream = new FileStream(this.m_xmlPath, FileMode.Open, FileAccess.Read);
          byte[] key = new byte[32];
          byte[] IV  = new byte[16];
          // The key is the file name's UTF-8 bytes, truncated or zero-padded to 32, and the IV is
          // its first 16 bytes; encryption must use the same scheme.
          byte[] fileKeySrc = Encoding.UTF8.GetBytes(Path.GetFileNameWithoutExtension(this.m_xmlPath).ToCharArray());
          Array.Clear(key, 0, key.Length);
          Array.Copy(fileKeySrc, key, fileKeySrc.Length > key.Length ? key.Length : fileKeySrc.Length);
          Array.Copy(key, IV, IV.Length);
  
          RijndaelManaged RMCrypto = new RijndaelManaged();
          ICryptoTransform desDecrypt = RMCrypto.CreateDecryptor(key, IV);
          CryptoStream encryptStream = new CryptoStream(fileStream, desDecrypt, CryptoStreamMode.Read);
      
          // finally closes the file even when decryption or parsing throws.
          try
          {
            dataSet.ReadXml(encryptStream);
          }
          finally
          {
            fileStream.Close();
          }
      
        } else  dataSet.ReadXml(this.m_xmlPath);

        // Re-enabling constraints checks the loaded data and throws ConstraintException on a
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

        // No table count check here, so input with no table throws IndexOutOfRangeException.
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

        // Clearing happens before parsing, so a bad number (FormatException) part way leaves only
        // the earlier rows.
        foreach (DataRow row in dt.Rows)
        {
            DT_Shop_Theme_Info  element=new DT_Shop_Theme_Info();

            element.m_ID= Convert.ToInt32(row[0].ToString());
            
            element.m_ThemePrice= Convert.ToInt32(row[1].ToString());
            
            // A repeated ID text throws ArgumentException from Dictionary.Add.
            this.m_Table.Add(row[0].ToString(), element);
        }
    }
}
