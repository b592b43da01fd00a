// Stand-in for the Unity engine's immediate-mode GUI. OnGUI is never called and nothing is drawn;
// these only let the debug overlays compile.
namespace UnityEngine
{
	public class GUI
	{
		public delegate void WindowFunction(int id);

		public static void Box(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void UnfocusWindow() { }
	}

	public class GUILayout
	{
		public static void FlexibleSpace() { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }

		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			return screenRect;
		}
	}

	public class GUILayoutOption { }

	public class GUIStyle
	{
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}
}
