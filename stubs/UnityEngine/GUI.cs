// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine). Nothing is drawn: each label
// of the frame is kept, with its rect under GUI.matrix and its style, for the host to read.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class GUI
	{
		public static List<(Rect rect, string text, GUIStyle style)> labels = new List<(Rect rect, string text, GUIStyle style)>();
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Vector3 topLeft = matrix.MultiplyPoint(new Vector3(position.x, position.y, 0.0f));
			Vector3 bottomRight = matrix.MultiplyPoint(new Vector3(position.x + position.width, position.y + position.height, 0.0f));
			labels.Add((new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y), text, style));
		}
	}

	public static class GUIUtility
	{
		public static Vector2 GUIToScreenPoint(Vector2 guiPoint)
		{
			return GUI.matrix.MultiplyPoint(guiPoint);
		}
	}

	public enum TextAnchor
	{
		UpperLeft,
		MiddleCenter
	}

	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}
	}

	public class GUIContent
	{
		public string text;

		public GUIContent(string text)
		{
			this.text = text;
		}
	}

	public class GUIStyleState
	{
		public Color textColor = Color.white;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public int fontSize = 0;
		public Font font;
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset margin = new RectOffset(0, 0, 0, 0);

		public GUIStyle()
		{
		}

		/// <summary>
		/// A copy of the skin's style of that name; every one starts plain here.
		/// </summary>
		public GUIStyle(string styleName)
		{
		}

		/// <summary>
		/// An estimate from the font size: each character 0.6 of it wide, each line 1.2 high.
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = content.text.Split('\n');
			float size = (fontSize == 0) ? 13.0f : fontSize;
			return new Vector2(lines.Max(line => line.Length) * size * 0.6f, lines.Length * size * 1.2f);
		}
	}
}
