/*
 * Checks how the save file is checked when it loads. The file holds Base64 text of UTF-8 data. One
 * test edits a stored value and expects nothing to load and the error flag to be set. The other
 * writes a file in an older line-based layout and expects its values to survive with the old-data
 * flag set.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	static string SaveFile { get { return Application.persistentDataPath + "/save.dat"; } }

	static void Restart()
	{
		// Clearing the list and both flags before loading means HasKey, GetString and the flags
		// reflect only this load, not an earlier test's.
		Memorizer.list.Clear();
		SaveDataCheckManager.oldData = false;
		SaveDataCheckManager.error = false;
		Memorizer.Load();
	}

	static void SaveSample()
	{
		Memorizer.Load();
		Memorizer.SetString("prod", "1234.5");
		Memorizer.SetString("AutoProdNum", "[3,0,]");
		Memorizer.SetString("ACHIEVEMENT", "1011");
		Memorizer.Save(false);
	}

	[Fact]
	public void AnEditedValueLoadsNothingAndSetsError()
	{
		SaveSample();
		string text = Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(SaveFile)));
		// Only the value text changes and the result is re-encoded as Base64, so the file still
		// decodes and differs only in the stored "prod" value.
		File.WriteAllText(SaveFile, Convert.ToBase64String(Encoding.UTF8.GetBytes(text.Replace("1234.5", "9999999"))));
		Restart();

		Assert.True(SaveDataCheckManager.error);
		Assert.False(Memorizer.HasKey("prod"));
	}

	[Fact]
	public void AnOldFormatFileSetsOldDataAndKeepsItsValues()
	{
		// Keys and values sit on alternate lines; the assertions below read back prod as 55 and
		// AutoProd0AutoProdNum as 2.
		File.WriteAllText(SaveFile, Convert.ToBase64String(Encoding.UTF8.GetBytes("prod\n55\nAutoProd0AutoProdNum\n2\n")));
		Restart();

		Assert.True(SaveDataCheckManager.oldData);
		Assert.Equal("55", Memorizer.GetString("prod"));
		Assert.Equal("2", Memorizer.GetString("AutoProd0AutoProdNum"));
	}
}
