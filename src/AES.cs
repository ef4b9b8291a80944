/// <summary>
/// セーブデータ用のRJ256暗号。EncryptUtilityと同じ鍵とIVを使う。
/// </summary>
public static class AES
{
	/// <summary>
	/// Delegates entirely to EncryptUtility.EncryptRJ256, passing that class's own key and IV
	/// fields.
	/// </summary>
	public static string EncryptRJ256(string text){
		return EncryptUtility.EncryptRJ256(text, EncryptUtility.sKy, EncryptUtility.sIV);
	}
}
