/// <summary>
/// ゲーム全体の設定値。画面配置はピクセルで指定し、PixelToUnitsでワールド座標に直す。
/// </summary>
public static class Global
{
	public static bool isTwoParamater = false;	// 体力と生産の二つのパラメータで遊ぶモード
	public static bool isAnnotation = false;	// 解禁アイテムのアノテーション

	public static float BaseScreenWidth = 640f;
	public static float BaseScreenHeight = 1136f;
	public static float PixelToUnits = 100f;
	/// <summary>
	/// Computed once from the initial values: -640 / 2 / 100 = -3.2 and 1136 / 2 / 100 = 5.68;
	/// later changes to the base sizes don't update them.
	/// </summary>
	public static float BaseTopLeftX = -BaseScreenWidth / 2 / PixelToUnits;
	public static float BaseTopLeftY = BaseScreenHeight / 2 / PixelToUnits;
}
