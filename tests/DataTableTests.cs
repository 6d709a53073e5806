/*
 * Checks the data tables. One test reads rows from the tables bundled with DataTableManager. The
 * other loads the UI text table from a file it writes, first plain and then AES-encrypted, and
 * then from a stream, a text reader and an XML reader. Written writes the two-row Table fixture to
 * the path the table loads from. The finally block clears the encoding flag and reloads the
 * bundled asset, so later tests see the usual table.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using UnityEngine;
using Xunit;

public class DataTableTests : Play
{
	[Fact]
	public void DataTableManagerFindsTheBundledRows()
	{
		Engine.Build(() => new GameObject("DataTableManager").AddComponent<DataTableManager>());
		DataTableManager tables = DataTableManager.Instance;

		DT_UIText_Info mission = tables.GetUITextInfo("10047");
		Assert.False(string.IsNullOrEmpty(mission.m_Text));
		Assert.False(string.IsNullOrEmpty(mission.m_Text_ENG));
		// The row has both a Korean and an English text, and the two differ.
		Assert.NotEqual(mission.m_Text, mission.m_Text_ENG);
		Assert.Equal(30000, tables.GetIAPInfo(0).m_ID);
		Assert.Equal(0.99f, tables.GetIAPInfo("30001").m_PirceUS);
		// There is one shop row per theme, with IDs counting up from 20000, and the shop count
		// equals ThemeNum.
		for (int i = 0; i < Lobby.ThemeNum; i++)
			Assert.NotNull(tables.GetShopInfo((20000 + i).ToString()));
		Assert.Equal(Lobby.ThemeNum, tables.GetShopCount());
	}

	/// <summary>
	/// Row 8 has an empty LanguageTableUrl, which lets the test check that an empty element reads
	/// back as "".
	/// </summary>
	const string Table = "<DT_UIText><Info><ID>7</ID><Text>가</Text><Text_ENG>a</Text_ENG><LanguageTableUrl>u</LanguageTableUrl></Info>" +
		"<Info><ID>8</ID><Text>나</Text><Text_ENG>b</Text_ENG><LanguageTableUrl></LanguageTableUrl></Info></DT_UIText>";

	static void Written(string path, bool encrypted)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		byte[] data = Encoding.UTF8.GetBytes(Table);
		if (encrypted)
		{
			// As the table decrypts it: the key is the file name padded to 32 bytes, the IV its first 16.
			byte[] key = new byte[32], iv = new byte[16];
			byte[] name = Encoding.UTF8.GetBytes(Path.GetFileNameWithoutExtension(path));
			// A fresh array starts at zero, so a name shorter than 32 bytes leaves the rest of the
			// key zero, and a longer name is cut at 32 bytes.
			Array.Copy(name, key, Math.Min(name.Length, 32));
			Array.Copy(key, iv, 16);
			using (Aes aes = Aes.Create())
				data = aes.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
		}
		File.WriteAllBytes(path, data);
	}

	[Fact]
	public void TextTableLoadsEachSourceAndLooksUp()
	{
		CDT_UITextManager table = CDT_UITextManager.Instance;
		string path = Path.Combine(dir, "Resources", "xmlData", "DT_UIText.xml");
		try
		{
			foreach (bool encrypted in new[] { false, true })
			{
				Written(path, encrypted);
				// The flag chooses the decrypting load path, so it must match how Written produced
				// the file on this pass.
				CDataManagerNavigator.Instance.g_bIsEncoding = encrypted;
				table.Load();
				Assert.Equal(path, table.GetXMLPath());
				Assert.Equal("b", table.GetInfo("8").m_Text_ENG);
			}
			CDataManagerNavigator.Instance.g_bIsEncoding = false;

			table.Load(new MemoryStream(Encoding.UTF8.GetBytes(Table)));
			// Each Load replaces the earlier rows, so the count stays at 2 after repeated loads.
			Assert.Equal(2, table.GetInfoSize());
			table.Load(new StringReader(Table));
			// GetInfo takes the ID either as a string or as an int.
			Assert.Equal("가", table.GetInfo(7).m_Text);
			table.Load(XmlReader.Create(new StringReader(Table)));
			Assert.Equal("u", table.GetInfoByIndex(0).m_LanguageTableUrl);
			Assert.Equal("", table.GetInfoByIndex(1).m_LanguageTableUrl);
			Assert.Null(table.GetInfo("9"));
			Assert.Null(table.GetInfo(9));
			Assert.Null(table.GetInfoByIndex(2));

			// Changing the second row's ID to 7 gives a duplicate ID, and the load is expected to
			// throw ArgumentException.
			Assert.Throws<ArgumentException>(() => table.Load(new StringReader(Table.Replace("<ID>8</ID>", "<ID>7</ID>"))));
		}
		finally
		{
			CDataManagerNavigator.Instance.g_bIsEncoding = false;
			// LoadAsset puts back the bundled table, which the loads above replaced.
			table.LoadAsset();
		}
	}
}
