// Stand-in for Unity's immediate-mode UnityEngine.GUI, GUIUtility and Gizmos: there is no screen to draw on,
// so the texts of labels and buttons drawn in this frame's OnGUI are kept in GUI.drawn, other drawing calls
// draw nothing and GUI.Button is never clicked; colours, matrices and scroll positions are kept, and
// GUIUtility changes GUI.matrix as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static readonly List<string> drawn = new List<string>();

		public static void Label(Rect position, string text) { drawn.Add(text); }
		public static bool Button(Rect position, string text)
		{
			drawn.Add(text);
			return false;
		}
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }

		public class ScrollViewScope : IDisposable
		{
			public Vector2 scrollPosition { get; private set; }

			public ScrollViewScope(Rect position, Vector2 scrollPosition, Rect viewRect)
			{
				this.scrollPosition = BeginScrollView(position, scrollPosition, viewRect);
			}

			public void Dispose() { EndScrollView(); }
		}
	}

	public static class GUIUtility
	{
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			GUI.matrix = Matrix4x4.TRS(pivotPoint, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
				* Matrix4x4.TRS(-pivotPoint, Quaternion.identity, Vector3.one) * GUI.matrix;
		}

		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			GUI.matrix = Matrix4x4.TRS(pivotPoint, Quaternion.Euler(0f, 0f, angle), Vector3.one)
				* Matrix4x4.TRS(-pivotPoint, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}
