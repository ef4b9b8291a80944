/*
 * Wraps text in UTF-8 Base64 and guards save files with a check line. WriteAllText appends a
 * trailer built from two hashes of the text's lines and writes the Base64 result; ReadAllText
 * decodes the file and hands it to DecodeToString, which rebuilds the trailer and compares. Both
 * sides split on '\n'. Even-indexed lines are hashed with MD5 together with an AES.EncryptRJ256
 * result, and odd-indexed lines with SHA-1 together with a PlayerPrefs value and the device
 * identifier. Outcomes are reported through the SaveDataCheckManager.oldData and
 * SaveDataCheckManager.error flags.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.IO;

using UnityEngine;

public static class Base64
{
    private static readonly Encoding encoding = Encoding.UTF8;

    public static bool VerifyEncode(string s)
    {
        // Checks only the character set: letters, digits, '/' and '+', then any number of '='.
        // Length and padding position are not checked, and an empty string matches.
        return Regex.IsMatch(s, @"^[A-Za-z0-9/+]*=*$");
    }

    public static string Encode(string s)
    {
        return Convert.ToBase64String(encoding.GetBytes(s));
    }

    public static string DecodeToString(string s)
    {
        UnityEngine.Debug.Log("DecodeToString------------------");
        UnityEngine.Debug.Log(s);
        // Convert.FromBase64String throws FormatException on malformed input and nothing here
        // catches it, so the exception reaches the caller.
        s = encoding.GetString(Convert.FromBase64String(s));
        if ( s == string.Empty ) return string.Empty;

        // The last element is the check line and every earlier element is payload, so the loops
        // below stop at Length - 1 to mirror WriteAllText, which hashed the lines before the
        // trailer existed. With no '\n' at all, both loops are empty and the whole text counts as
        // the check line.
        string[] strs = s.Split("\n"[0]);

        StringBuilder str = new StringBuilder();
        for ( int i=0;i<strs.Length - 1 ; i+=2 ) {
		    str.Append(strs[i]);
        }
        // key0 is 32 lowercase hex digits from encryptMD5 over the even-indexed lines (0, 2, 4,
        // ...) joined without separators.
        string key0 = encryptMD5(str.ToString() + AES.EncryptRJ256(SylaRiaFramework.Server.SAVE_DATA_PASS_PATH + "SAVE_SALT_PLACEHOLDER"));
       str = new StringBuilder();
	    for ( int i=1;i<strs.Length - 1;i+=2 ) {
		    str.Append(strs[i]);
	    }
	    // key1 is 40 hex digits and depends on the PlayerPrefs value under
	    // SaveDataCheckManager.KEY and on SystemInfo.deviceUniqueIdentifier, so a file written on
	    // another device or under another stored value does not match.
	    string key1 = encryptSHA1(PlayerPrefs.GetString(SaveDataCheckManager.KEY) + str.ToString() + SystemInfo.deviceUniqueIdentifier);


	    // Sum of the first and last hex digit of each hash, so 0 to 60. For example, key0 'a...3'
	    // and key1 '0...f' give 10 + 3 + 0 + 15 = 28, and the expected trailer is key0 + "28" +
	    // key1.
	    int key = 
		    int.Parse(key0.Substring(0, 1), System.Globalization.NumberStyles.HexNumber) + 
		    int.Parse(key0.Substring(key0.Length -1, 1), System.Globalization.NumberStyles.HexNumber) + 
		    int.Parse(key1.Substring(0, 1), System.Globalization.NumberStyles.HexNumber) + 
		    int.Parse(key1.Substring(key1.Length -1, 1), System.Globalization.NumberStyles.HexNumber);

        UnityEngine.Debug.Log(strs[strs.Length - 1] );
	    // An empty check line, or one with a comma after its first character, is taken as older
	    // data without a trailer: the flag is set and the text is returned whole, last line
	    // included.
	    if  (strs[strs.Length - 1] == string.Empty ||  strs[strs.Length - 1].IndexOf(",") > 0 ) { 
		    SaveDataCheckManager.oldData = true;
            return s;
        }
        if (strs[strs.Length - 1] == key0 + key.ToString() + key1) {
            // Returns the payload with the separating '\n' and the trailer removed.
            return s.Replace("\n" + strs[strs.Length-1], string.Empty);
        }
        // On a mismatch, error is raised for SaveDataCheckManager to see and the caller gets an
        // empty string.
        SaveDataCheckManager.error = true;
        return string.Empty;
    }
    public static string Encode(byte[] bytes)
    {
        return Convert.ToBase64String(bytes);
    }

    public static byte[] DecodeToByte(string s)
    {
        return Convert.FromBase64String(s);
    }
    public static void WriteAllText(string path,string s) {
	    // Without the PlayerPrefs value that key1 hashes, nothing is written and the file on disk
	    // is left as it was.
	    if (!PlayerPrefs.HasKey(SaveDataCheckManager.KEY) ) {
            UnityEngine.Debug.LogError("Not Found gp");
            return;
		}
	    string[]  strs =  s.Split("\n"[0]);
	    StringBuilder str = new StringBuilder();
	    // Unlike DecodeToString, these loops run over every line, because here the trailer is not
	    // yet part of s.
	    for (int i=0;i<strs.Length ;i+=2 ) {
		    str.Append(strs[i]);
        }
	    string key0 = encryptMD5(str.ToString() + AES.EncryptRJ256(SylaRiaFramework.Server.SAVE_DATA_PASS_PATH + "SAVE_SALT_PLACEHOLDER"));
	    str = new StringBuilder();
	    for (int i=1; i<strs.Length; i+=2 ) {
		    str.Append(strs[i]);
        }
        string key1 = encryptSHA1(PlayerPrefs.GetString(SaveDataCheckManager.KEY) + str.ToString() + SystemInfo.deviceUniqueIdentifier);


	    int key =
		    int.Parse(key0.Substring(0, 1), System.Globalization.NumberStyles.HexNumber) + 
		    int.Parse(key0.Substring(key0.Length -1, 1), System.Globalization.NumberStyles.HexNumber) + 
		    int.Parse(key1.Substring(0, 1), System.Globalization.NumberStyles.HexNumber) + 
		    int.Parse(key1.Substring(key1.Length -1, 1), System.Globalization.NumberStyles.HexNumber);


	    // Cleared before writing so that an earlier failed read is no longer flagged once fresh
	    // data is saved.
	    SaveDataCheckManager.error = false;

	    // Stored form is Base64 of the text, a '\n', then key0, the digit sum and key1, which
	    // DecodeToString splits off as its last line.
	    File.WriteAllText(path,Encode(s + "\n" + key0 + key.ToString() + key1));
    }

    public static string ReadAllText(string path) {
	    // A missing file reads as empty text and touches neither flag.
	    if (!File.Exists(path)) {
		    Debug.Log ("Not Found " + path);
            return string.Empty;
	    }
	    return DecodeToString(File.ReadAllText(path));
    }

    public static string encryptMD5(string srcStr) {

	    System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
	    //文字コードを指定する
	    byte[] bSrc = System.Text.Encoding.UTF8.GetBytes(srcStr);
	    //ハッシュ値を求める
	    byte[] bDest = md5.ComputeHash(bSrc);
	    System.Text.StringBuilder strDest = new System.Text.StringBuilder();
	    // Two digits per byte over 16 MD5 bytes, so the result always has 32 characters.
	    foreach (byte b in bDest) {
		    //x2で2桁に満たないときは0を追加
		    strDest.Append(b.ToString("x2"));
	    }
	    return strDest.ToString();
    }

    public static string encryptSHA1(string srcStr) {
	    System.Security.Cryptography.SHA1 sha1 =
		    new System.Security.Cryptography.SHA1CryptoServiceProvider();
	    System.Text.UTF8Encoding enc =
		    new System.Text.UTF8Encoding();
	    byte[] bytes_sha1_in = enc.GetBytes(srcStr);

	    //ハッシュ値を計算する
	    byte[] bytes_sha1_out = sha1.ComputeHash(bytes_sha1_in);

	    System.Text.StringBuilder strDest = new System.Text.StringBuilder();
	    // The 20 SHA-1 bytes give 40 hex characters.
	    foreach (byte b in bytes_sha1_out)
	    {
		    //x2で2桁に満たないときは0を追加
		    strDest.Append(string.Format("{0,0:x2}", b));
	    }
	    return strDest.ToString();
    }

}
