namespace SylaRiaFramework
{
	/// <summary>
	/// プレイヤーの情報。
	/// </summary>
	public static class User
	{
		public static int chip = 0;	// ServerManagerがサーバーから受け取る
		public static string languageDir = "la_JP";
		public static string languageFile = "jp";	// バインドキーの言語サフィックス
	}
}
