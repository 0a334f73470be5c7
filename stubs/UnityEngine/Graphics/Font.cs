// Stand-in for Unity's UnityEngine.Font and the text-rendering enums beside it (FontStyle, TextAnchor,
// HorizontalWrapMode, VerticalWrapMode), with Unity's values.
namespace UnityEngine
{
	public class Font : Object
	{
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum HorizontalWrapMode { Wrap, Overflow }

	public enum VerticalWrapMode { Truncate, Overflow }
}
