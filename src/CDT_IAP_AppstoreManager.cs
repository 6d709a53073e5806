/*
 * Holds the in-app purchase product table as a dictionary keyed by the ID text of each row. The
 * single instance is built by a static initializer that immediately parses the bundled
 * xmlData/DT_IAP_Appstore resource, so a failure there surfaces as a TypeInitializationException
 * on first use of Instance. The other Load overloads re-read the table from a file under the data
 * root (optionally Rijndael-decrypted), a stream, a text reader or an XML reader. All of them
 * funnel into Load(DataTable), which clears and refills the shared dictionary.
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
public class DT_IAP_Appstore_Info
{
    /// <summary>
    /// Fields are filled by column position in Load(DataTable), columns 0 to 8 in declaration
    /// order.
    /// </summary>
    public int     m_ID;
    public string  m_ProductID;
    public int     m_ItemValue;
    public float   m_PirceUS;
    public string  m_IconImageName;  
    public int     m_SaleState;
    public int     m_SaleStartDate;
    public int     m_SaleEndDate;
    public int     m_DiscountRate;
}

public sealed class CDT_IAP_AppstoreManager 
{
    /// <summary>
    /// Keys are the raw text of column 0, not a normalized number. A row whose ID text is 007 gets
    /// m_ID 7, but GetInfo(7) looks up "7" and returns null.
    /// </summary>
    private Dictionary<string, DT_IAP_Appstore_Info> m_Table = new Dictionary<string, DT_IAP_Appstore_Info>();
    /// <summary>
    /// Set only by the parameterless Load; it stays empty until that overload runs.
    /// </summary>
    private string m_xmlPath = string.Empty;

    #region Singleton object
    private static readonly CDT_IAP_AppstoreManager instance = new CDT_IAP_AppstoreManager(true);

    private CDT_IAP_AppstoreManager(bool isDataLoad = true)
    {
		if( isDataLoad ) LoadAsset();
    }

    public static CDT_IAP_AppstoreManager Instance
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

    public DT_IAP_Appstore_Info GetInfo(int Id)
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

    public DT_IAP_Appstore_Info GetInfo( string Id )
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
    /// A negative Index passes the count check, and ElementAt then throws
    /// ArgumentOutOfRangeException. Each call walks the dictionary from its start.
    /// </summary>
    public DT_IAP_Appstore_Info GetInfoByIndex(int Index)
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
    /// Returns the live dictionary, so caller edits change the shared table and a later Load clears
    /// it.
    /// </summary>
    public Dictionary<string, DT_IAP_Appstore_Info> GetInfos()
    {
        return this.m_Table;
    }

    public void LoadAsset()
    {
        DataSet dataSet = new DataSet();

        // Resources.Load returns null when the asset is missing, which makes the next line throw.
        TextAsset textAsset = (TextAsset)Resources.Load("xmlData/DT_IAP_Appstore",typeof(TextAsset)); 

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

        // Reads an absolute path under the root given by CDataManagerNavigator, not the bundled
        // resource used by LoadAsset.
        this.m_xmlPath = CDataManagerNavigator.Instance.g_szRootPath + "/Resources/xmlData/DT_IAP_Appstore.xml";

        if( CDataManagerNavigator.Instance.g_bIsEncoding ) 
        {
          FileStream fileStream = new FileStream(this.m_xmlPath, FileMode.Open, FileAccess.Read);
          byte[] key = new byte[32];
          byte[] IV  = new byte[16];
          // The key is the UTF-8 bytes of the file name without extension, cut to 32 bytes or
          // zero-padded, and the IV is the first 16 key bytes. The file must have been encrypted
          // with the same derivation.
          byte[] fileKeySrc = Encoding.UTF8.GetBytes(Path.GetFileNameWithoutExtension(this.m_xmlPath).ToCharArray());
          Array.Clear(key, 0, key.Length);
          Array.Copy(fileKeySrc, key, fileKeySrc.Length > key.Length ? key.Length : fileKeySrc.Length);
          Array.Copy(key, IV, IV.Length);
  
          RijndaelManaged RMCrypto = new RijndaelManaged();
          ICryptoTransform desDecrypt = RMCrypto.CreateDecryptor(key, IV);
          CryptoStream encryptStream = new CryptoStream(fileStream, desDecrypt, CryptoStreamMode.Read);
      
          dataSet.ReadXml(encryptStream);

          fileStream.Close();
      
        } else  dataSet.ReadXml(this.m_xmlPath);

        // Switching constraints back on validates everything read so far and throws
        // ConstraintException on a violation.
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

        // Unlike LoadAsset and the parameterless Load, this overload has no empty check, so input
        // with no table throws IndexOutOfRangeException.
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

        // The table was cleared first, so an exception on a later row leaves only the rows before
        // it. Convert throws FormatException on non-numeric text.
        foreach (DataRow row in dt.Rows)
        {
            DT_IAP_Appstore_Info  element=new DT_IAP_Appstore_Info();

            element.m_ID= Convert.ToInt32(row[0].ToString());
            
            element.m_ProductID= row[1].ToString();
            
            element.m_ItemValue= Convert.ToInt32(row[2].ToString());
            
            // Parsed with the current culture's number format.
            element.m_PirceUS= Convert.ToSingle(row[3].ToString());
            
            element.m_IconImageName= row[4].ToString();
            
            element.m_SaleState= Convert.ToInt32(row[5].ToString());
            
            element.m_SaleStartDate= Convert.ToInt32(row[6].ToString());
            
            element.m_SaleEndDate= Convert.ToInt32(row[7].ToString());
            
            element.m_DiscountRate= Convert.ToInt32(row[8].ToString());
            
            // Dictionary.Add throws ArgumentException when two rows share the same ID text.
            this.m_Table.Add(row[0].ToString(), element);
        }
    }
}
