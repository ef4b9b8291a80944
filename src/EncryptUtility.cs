/*
 * Provides Base64, hashes and a Rijndael cipher, and builds a signed text format on them. Encrypt1
 * splits the text on splitkey and hashes the even-indexed parts with MD5 together with an
 * EncryptRJ256 result keyed by sKy and sIV. It hashes the odd-indexed parts with SHA-1 between
 * startTime and uid, then appends both hashes and a digit sum before Base64 encoding. Decrypt1
 * reverses the Base64, recomputes the trailer and returns the text only on a match, so both calls
 * need identical splitkey, appkey, startTime and uid. EncodePayload and DecodePayload carry a
 * string dictionary as Base64 JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using MiniJSON;
using UnityEngine;

public static class EncryptUtility
{
    private static readonly Encoding encoding = Encoding.UTF8;
    /// <summary>
    /// EncryptRJ256 uses these as a 256-bit key and a 256-bit IV, so each must encode to exactly 32
    /// UTF-8 bytes.
    /// </summary>
    public static string sKy = "REPLACE_WITH_32_CHAR_SECRET_KEY0";
    public static string sIV = "REPLACE_WITH_32_CHAR_SECRET_IV00";


  
    /// <summary>
    /// Byte-order marks that DetectCharCodeWithBomHeader can report; a name ending in B is the
    /// big-endian form.
    /// </summary>
    public enum CharCode
    {
        Unknown,
        UTF8,
        UTF16B,
        UTF16,
        UTF32B,
        UTF32,
    }

    public static string Encrypt1 (string s , char splitkey , string appkey,string startTime , string uid) {
        if ( s == string.Empty ) return string.Empty;
        // Parts at even indexes feed key0 and parts at odd indexes feed key1, so "a|b|c" gives
        // "ac" and "b".
        string[] ss = s.Split(splitkey );
        StringBuilder str = new StringBuilder();
        for ( int i=0;i<ss.Length;i+=2 ) {
		    str.Append(ss[i]);
        }
        string key0 = EncryptMD5(str.ToString() + EncryptRJ256( appkey + "APP_KEY_SALT_PLACEHOLDER" , sKy, sIV));
	    str = new StringBuilder();
	    for ( int i=1;i<ss.Length;i+=2 ) {
		    str.Append(ss[i]);
	    }
        string key1 = EncryptSHA1(startTime + str.ToString() + uid);
        
        // Each term is one hex digit from 0 to 15, so key ranges from 0 to 60; digits 10, 3, 0 and
        // 15 give 28.
        int key = 
            int.Parse(key0.Substring(0, 1), System.Globalization.NumberStyles.HexNumber) + 
            int.Parse(key0.Substring(key0.Length -1, 1), System.Globalization.NumberStyles.HexNumber) + 
            int.Parse(key1.Substring(0, 1), System.Globalization.NumberStyles.HexNumber) + 
            int.Parse(key1.Substring(key1.Length -1, 1), System.Globalization.NumberStyles.HexNumber);

        // Appends splitkey and the trailer as one more part, which Decrypt1 reads back as the last
        // element.
        return EncodeBase64(s + splitkey + key0 + key.ToString() + key1);
    }

    public static string Decrypt1(string s , char splitkey , string appkey,string startTime , string uid) {
        s = DecodeBase64(s);
        // Invalid Base64 also arrives here as empty, because DecodeBase64 maps it to an empty
        // string.
        if ( s == string.Empty ) return string.Empty;
        string[] ss = s.Split(splitkey);
        StringBuilder str = new StringBuilder();
        // Length - 1 leaves out the trailer, so the parts hashed are the same ones Encrypt1
        // hashed.
        for ( int i=0;i<ss.Length-1 ;i+=2 ) {
		    str.Append(ss[i]);
        }
        string key0 = EncryptMD5(str.ToString() + EncryptRJ256(appkey + "APP_KEY_SALT_PLACEHOLDER" , sKy, sIV));
	    str = new StringBuilder();
	    for ( int i=1;i<ss.Length-1 ;i+=2 ) {
		    str.Append(ss[i]);
	    }
        string key1 = EncryptSHA1(startTime + str.ToString() + uid);

	    int key =
            int.Parse(key0.Substring(0, 1), System.Globalization.NumberStyles.HexNumber) + 
            int.Parse(key0.Substring(key0.Length -1, 1), System.Globalization.NumberStyles.HexNumber) + 
            int.Parse(key1.Substring(0, 1), System.Globalization.NumberStyles.HexNumber) + 
            int.Parse(key1.Substring(key1.Length -1, 1), System.Globalization.NumberStyles.HexNumber);

        // Any change to the text, the arguments or the trailer produces a different trailer, so
        // the result is empty.
        if (ss[ss.Length-1] != key0 + key.ToString() + key1) {
            Debug.LogError("Failed Load Data");
            return string.Empty;
        }
        // Removes the separator and trailer, giving back the text as it was passed to Encrypt1.
        return s.Replace(splitkey + ss[ss.Length-1] , string.Empty);
    }


    public static string EncodeBase64(string s)
    {
        return Convert.ToBase64String(encoding.GetBytes(s));
    }
    public static string DecodeBase64(string s)
    {
        // A leading U+FEFF in s encodes as EF BB BF, so one character is dropped before the
        // character check.
        if (DetectCharCodeWithBomHeader(encoding.GetBytes(s)) == CharCode.UTF8)
            s = s.Substring(1);

        // This screens the characters first. Input with a bad length or bad padding still reaches
        // FromBase64String, whose FormatException is also turned into an empty string.
        if (!Regex.IsMatch(s, @"^[A-Za-z0-9/+]*=*$"))
            return string.Empty;

        try {
            return encoding.GetString(Convert.FromBase64String(s));
        } catch (FormatException) {
            return string.Empty;
        }
    }

    public static string EncodePayload(Dictionary<string, string> d)
    {
        if (d == null)
            return string.Empty;
        return EncodeBase64(Json.Serialize(d));
    }
    public static object DecodePayload(string s)
    {
        // Empty input, and anything that does not decode, returns null rather than throwing.
        if (s == string.Empty)
            return null;

        var t = DecodeBase64(s);
        if (t == string.Empty)
            return null;

        // Returns whatever MiniJSON builds, so callers must cast the result; a JSON object comes
        // back as a Dictionary<string, object>.
        return Json.Deserialize(t);
    }



	public static string EncryptRJ256(string prm_text_to_encrypt, string prm_key, string prm_iv)
	{
		string sEncrypted;

		string SrcData = prm_text_to_encrypt;

		RijndaelManaged RijndaelCipher = new RijndaelManaged();
		RijndaelCipher.Padding = PaddingMode.PKCS7;
		RijndaelCipher.Mode = CipherMode.CBC;
		// A 256-bit block size is Rijndael outside AES, so the output is only readable by
		// DecryptRJ256 with the same key, IV and settings.
		RijndaelCipher.KeySize = 256;
		RijndaelCipher.BlockSize = 256;
		byte[] pwdBytes;
		byte[] encrypted;
		byte[] key = new byte[0];
		byte[] IV = new byte[0];
		
		key = System.Text.Encoding.UTF8.GetBytes(prm_key);
		IV = System.Text.Encoding.UTF8.GetBytes(prm_iv);

		ICryptoTransform transform = RijndaelCipher.CreateEncryptor(key, IV);
		MemoryStream outStream = new MemoryStream();

		CryptoStream outStreamEncrypted = new CryptoStream(outStream, transform, CryptoStreamMode.Write);
		pwdBytes = System.Text.Encoding.UTF8.GetBytes(SrcData);
		outStreamEncrypted.Write(pwdBytes, 0, pwdBytes.Length);
		// FlushFinalBlock writes the PKCS7-padded last block; without it, ToArray would miss the
		// final block.
		outStreamEncrypted.FlushFinalBlock();
		encrypted = outStream.ToArray();

		// Base64 keeps the ciphertext printable, and Encrypt1 hashes this text directly.
		sEncrypted = System.Convert.ToBase64String(encrypted);
		
		return sEncrypted;
	}

	public static string DecryptRJ256(string prm_text_to_decrypt, string prm_key, string prm_iv)
	{
		string EncryptedData = prm_text_to_decrypt;
		
		RijndaelManaged RijndaelCipher = new RijndaelManaged();
		RijndaelCipher.Padding = PaddingMode.PKCS7;
		RijndaelCipher.Mode = CipherMode.CBC;
		RijndaelCipher.KeySize = 256;
		RijndaelCipher.BlockSize = 256;
		
		byte[] keyBytes = new byte[0];
		byte[] IV = new byte[0];
		
		keyBytes = System.Text.Encoding.UTF8.GetBytes(prm_key);
		IV = System.Text.Encoding.UTF8.GetBytes(prm_iv);
		
		ICryptoTransform decryptor = RijndaelCipher.CreateDecryptor(keyBytes, IV);
		
		//Convert the data from a base64 string to a byte array. 
		byte[] encryptedBytes= System.Convert.FromBase64String(EncryptedData);
		
		// Plaintext after padding removal is never longer than the ciphertext, so this buffer is
		// large enough; total tracks how much of it is filled.
		byte[] fromEncrypt = new byte[encryptedBytes.Length];
		
		MemoryStream msDecrypt = new System.IO.MemoryStream(encryptedBytes);
		CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
		
		int total = 0, read;
		while ((read = csDecrypt.Read(fromEncrypt, total, fromEncrypt.Length - total)) > 0) total += read;
		
		return System.Text.Encoding.UTF8.GetString(fromEncrypt, 0, total);
	}


	public static string EncryptMD5(string srcStr)
	{
		
		System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
		//文字コードを指定する
		System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
		byte[] bSrc = enc.GetBytes(srcStr);
		//ハッシュ値を求める
		byte[] bDest = md5.ComputeHash(bSrc);
		System.Text.StringBuilder strDest = new System.Text.StringBuilder();
		// The 16 MD5 bytes give 32 hex characters.
		foreach (byte b in bDest) 
		{
			//x2で2桁に満たないときは0を追加
			strDest.Append(string.Format("{0,0:x2}", b));
		}
		return strDest.ToString();
	}

    
	public static string EncryptSHA1(string srcStr)
	{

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
	
	public static string EncryptSHA256(string srcStr) {
		
		System.Security.Cryptography.SHA256 sha256 = 
			new System.Security.Cryptography.SHA256CryptoServiceProvider();
		System.Text.UTF8Encoding enc = 
			new System.Text.UTF8Encoding();
		byte[] bytes_sha256_in = enc.GetBytes(srcStr);
		//ハッシュ値を計算する
		byte[] bytes_sha256_out = sha256.ComputeHash(bytes_sha256_in);
		
		System.Text.StringBuilder strDest = new System.Text.StringBuilder();
		// The 32 SHA-256 bytes give 64 hex characters.
		foreach (byte b in bytes_sha256_out) 
		{
			//x2で2桁に満たないときは0を追加
			strDest.Append(string.Format("{0,0:x2}", b));
		}
		return strDest.ToString();
	}

	public static CharCode DetectCharCodeWithBomHeader(byte[] data)
	{
		int length = data.Length;
		// Missing bytes read as 0, except the fourth, which reads as 1 so that a short input
		// cannot look like the trailing zero pair of a UTF-32 mark.
		byte first = length > 0 ? data[0] : (byte)0;
		byte second = length > 1 ? data[1] : (byte)0;
		byte third = length > 2 ? data[2] : (byte)0;
		byte fourth = length > 3 ? data[3] : (byte)1;

		// UTF-32 marks are tested before UTF-16 because FF FE 00 00 also starts with the UTF-16
		// little-endian mark FF FE.
		if (first == 0xFF && second == 0xFE && third == 0x00 && fourth == 0x00)
			return CharCode.UTF32;
		if (first == 0x00 && second == 0x00 && third == 0xFE && fourth == 0xFF)
			return CharCode.UTF32B;
		if (first == 0xFF && second == 0xFE)
			return CharCode.UTF16;
		if (first == 0xFE && second == 0xFF)
			return CharCode.UTF16B;
		if (first == 0xEF && second == 0xBB && third == 0xBF)
			return CharCode.UTF8;
		return CharCode.Unknown;
	}
}
