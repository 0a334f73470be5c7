// Stand-in for TextMesh Pro's enums FontStyles, TextAlignmentOptions and TextOverflowModes (values as in TMPro).
using System;

namespace TMPro
{
	[Flags]
	public enum FontStyles
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		LowerCase = 8,
		UpperCase = 16,
		SmallCaps = 32
	}

	public enum TextAlignmentOptions
	{
		TopLeft = 0x101,
		Top = 0x102,
		TopRight = 0x104,
		Left = 0x201,
		Center = 0x202,
		Right = 0x204,
		BottomLeft = 0x401,
		Bottom = 0x402,
		BottomRight = 0x404
	}

	public enum TextOverflowModes
	{
		Overflow = 0,
		Ellipsis = 1,
		Masking = 2,
		Truncate = 3,
		ScrollRect = 4,
		Page = 5,
		Linked = 6
	}
}
