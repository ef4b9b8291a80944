// Stand-in for Unity's UI (UnityEngine.UI.dll): the members the scripts use. Nothing is drawn.
namespace UnityEngine.UI
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public class Text : MonoBehaviour
	{
		public string text { get; set; } = string.Empty;
	}

	public class InputField : MonoBehaviour
	{
		public string text { get; set; } = string.Empty;
	}

	public class Button : MonoBehaviour
	{
		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

		/// <summary>クリック時のハンドラーはシーンのエディターで登録するもので、ここには無い。</summary>
		public class ButtonClickedEvent
		{
			public int GetPersistentEventCount() { return 0; }
			public Object GetPersistentTarget(int index) { return null; }
		}
	}
}
