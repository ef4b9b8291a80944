/// <summary>
/// デバッグメニューを開くボタン。シーンに一つ。
/// </summary>
public class DebugButton : SMonoBehaviour<DebugButton>
{
}
