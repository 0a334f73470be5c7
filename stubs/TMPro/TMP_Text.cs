// Stand-in for TextMesh Pro's TMP_Text: text and style, and a plain layout (fixed advance, no glyph metrics).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic, ILayoutElement
	{
		const float ADVANCE = 0.5f;
		const float LINE_HEIGHT = 1.2f;

		[SerializeField] string m_text = "";
		public float fontSize = 36;
		public float fontSizeMin = 18;
		public float fontSizeMax = 72;
		public bool enableAutoSizing;
		public FontStyles fontStyle;
		public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
		/// <summary>
		/// Run never reads overflowMode, so text that runs past the rect is still laid out and kept
		/// in textInfo. TextMesh Pro clips, truncates or adds an ellipsis according to the mode.
		/// </summary>
		public TextOverflowModes overflowMode;
		public bool enableWordWrapping = true;
		public bool richText = true;
		public float lineSpacing;
		public Vector4 margin;
		public TMP_FontAsset font;
		public Color32 faceColor = new Color32(255, 255, 255, 255);

		TMP_TextInfo _textInfo = new TMP_TextInfo();
		float _renderedWidth;

		public string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		public TMP_TextInfo textInfo
		{
			get
			{
				// Each read lays the text out again, so textInfo always matches the current text
				// and size. In TextMesh Pro it holds the result of the last mesh update until
				// ForceMeshUpdate is called or the text is rendered.
				ForceMeshUpdate();
				return _textInfo;
			}
		}

		public float renderedWidth
		{
			get
			{
				ForceMeshUpdate();
				return _renderedWidth;
			}
		}

		public float preferredWidth
		{
			get { return Run(fontSize, 0, false).x + margin.x + margin.z; }
		}

		public float preferredHeight
		{
			get { return Run(fontSize, WrapWidth(), false).y + margin.y + margin.w; }
		}

		Rect Area()
		{
			RectTransform rt = rectTransform;
			return rt != null ? rt.rect : new Rect();
		}

		float WrapWidth()
		{
			return enableWordWrapping ? Area().width - margin.x - margin.z : 0;
		}

		public void ForceMeshUpdate()
		{
			Rect r = Area();
			float wrap = WrapWidth();
			if (enableAutoSizing && r.width > 0 && r.height > 0)
			{
				float size = fontSizeMax;
				while (size > fontSizeMin)
				{
					Vector2 s = Run(size, wrap, false);
					if (s.x <= r.width - margin.x - margin.z && s.y <= r.height - margin.y - margin.w)
					{
						break;
					}
					size = Mathf.Max(fontSizeMin, size - 1);
				}
				fontSize = size;
			}
			Run(fontSize, wrap, true);
		}

		// Lays the text out from the rect's top-left corner; returns the size of the laid-out text and,
		// when store is set, fills textInfo with the characters (in local space) and links.
		Vector2 Run(float size, float wrap, bool store)
		{
			var chars = new List<TMP_CharacterInfo>();
			var links = new List<TMP_LinkInfo>();
			float adv = size * ADVANCE;
			float lineH = size * (LINE_HEIGHT + lineSpacing * 0.01f);
			float x = 0;
			int line = 0;
			int lineStart = 0;
			int lastSpace = -1;
			int linkStart = -1;
			string linkId = null;
			string s = m_text;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				int close = c == '<' && richText ? s.IndexOf('>', i) : -1;
				if (close > i + 1 && (char.IsLetter(s[i + 1]) || s[i + 1] == '/' || s[i + 1] == '#'))
				{
					string tag = s.Substring(i + 1, close - i - 1);
					string lower = tag.ToLowerInvariant();
					string val = tag.Contains('=') ? tag.Substring(tag.IndexOf('=') + 1).Trim('"', '\'', ' ') : "";
					if (lower.StartsWith("space="))
					{
						x += val.EndsWith("em") ? Parse(val.Substring(0, val.Length - 2)) * size : Parse(val.Replace("px", ""));
					}
					else if (lower.StartsWith("link"))
					{
						linkStart = chars.Count;
						linkId = val;
					}
					else if (lower == "/link" && linkStart >= 0)
					{
						var link = new TMP_LinkInfo { linkTextfirstCharacterIndex = linkStart, linkTextLength = chars.Count - linkStart, id = linkId, linkText = "" };
						for (int k = linkStart; k < chars.Count; k++)
						{
							link.linkText += chars[k].character;
						}
						links.Add(link);
						linkStart = -1;
					}
					else if (lower == "br")
					{
						x = 0;
						line++;
						lineStart = chars.Count;
						lastSpace = -1;
					}
					// Tags other than space, link, /link and br are dropped with no effect, so
					// <b>, <size> or <color> change nothing in this layout, unlike TextMesh Pro.
					i = close;
					continue;
				}
				// SmallCaps is drawn as plain upper case at full size, whereas TextMesh Pro draws
				// the letters that were lower case at a smaller size.
				if ((fontStyle & (FontStyles.UpperCase | FontStyles.SmallCaps)) != 0)
				{
					c = char.ToUpperInvariant(c);
				}
				else if ((fontStyle & FontStyles.LowerCase) != 0)
				{
					c = char.ToLowerInvariant(c);
				}
				if (c != '\n' && c != ' ' && wrap > 0 && x + adv > wrap && x > 0)
				{
					// Wraps after the last space of the line when there is one, else before this character.
					int from = lastSpace >= lineStart ? lastSpace + 1 : chars.Count;
					float shift = from < chars.Count ? chars[from].bottomLeft.x : x;
					line++;
					for (int k = from; k < chars.Count; k++)
					{
						chars[k] = Place(chars[k], chars[k].bottomLeft.x - shift, line, adv, size, lineH);
					}
					x -= shift;
					lineStart = from;
					lastSpace = -1;
				}
				chars.Add(Place(new TMP_CharacterInfo { character = c, index = i, isVisible = !char.IsWhiteSpace(c) }, x, line, adv, size, lineH));
				if (c == '\n')
				{
					x = 0;
					line++;
					lineStart = chars.Count;
					lastSpace = -1;
					continue;
				}
				if (c == ' ')
				{
					lastSpace = chars.Count - 1;
				}
				x += adv;
			}
			float width = 0;
			int lines = chars.Count > 0 ? chars[chars.Count - 1].lineNumber + 1 : 0;
			float[] lineWidths = new float[lines];
			foreach (TMP_CharacterInfo ci in chars)
			{
				if (ci.isVisible)
				{
					lineWidths[ci.lineNumber] = Mathf.Max(lineWidths[ci.lineNumber], ci.topRight.x);
					width = Mathf.Max(width, ci.topRight.x);
				}
			}
			Vector2 result = new Vector2(width, lines * lineH);
			if (store)
			{
				// Moves the characters into the rect (minus margins) by the alignment.
				Rect r = Area();
				int a = (int)alignment;
				float h = (a & 0x02) != 0 ? 0.5f : (a & 0x04) != 0 ? 1 : 0;
				float v = (a & 0x200) != 0 ? 0.5f : (a & 0x400) != 0 ? 1 : 0;
				float areaW = r.width - margin.x - margin.z;
				float top = r.yMax - margin.y - (r.height - margin.y - margin.w - result.y) * v;
				for (int k = 0; k < chars.Count; k++)
				{
					TMP_CharacterInfo ci = chars[k];
					Vector3 d = new Vector3(r.xMin + margin.x + (areaW - lineWidths[ci.lineNumber]) * h, top, 0);
					ci.bottomLeft += d;
					ci.topLeft += d;
					ci.topRight += d;
					ci.bottomRight += d;
					chars[k] = ci;
				}
				_textInfo.characterInfo = chars.ToArray();
				_textInfo.linkInfo = links.ToArray();
				_textInfo.linkCount = links.Count;
				_renderedWidth = width;
			}
			return result;
		}

		static TMP_CharacterInfo Place(TMP_CharacterInfo ci, float x, int line, float adv, float size, float lineH)
		{
			float top = -line * lineH;
			ci.lineNumber = line;
			ci.topLeft = new Vector3(x, top, 0);
			ci.topRight = new Vector3(x + adv, top, 0);
			ci.bottomLeft = new Vector3(x, top - size, 0);
			ci.bottomRight = new Vector3(x + adv, top - size, 0);
			return ci;
		}

		static float Parse(string s)
		{
			float f;
			float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
			return f;
		}
	}
}
