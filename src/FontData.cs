/*
 * Describes a reusable text style as an asset and pushes it onto legacy UI Text, world-space
 * TextMeshPro and TextMeshProUGUI components. When useSavedConfig is set, per-feature flags let
 * SaveData settings override the font, add a size offset, turn on small caps and pick day or night
 * colours from GlobalValues.BookData. Every styled component is remembered in a runtime-only list.
 * Reapply can then restyle all of them after the asset or the settings change, skipping any that
 * have been destroyed.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "Data/Font Data")]
public class FontData : ScriptableObject
{
	/// <summary>
	/// Legacy Text has no case style, so the case flags rewrite the text itself. Small caps becomes
	/// upper case, and lowerCase is applied last, so it wins when both are set. Reapplying
	/// therefore works on text that was already converted.
	/// </summary>
	public void Apply(Text aText)
	{
		if (this.useSavedConfig && this.useSavedFont)
		{
			Font fontAsset = GlobalValues.GetFontAsset(SaveData.Inst.font);
			if (fontAsset != null)
			{
				aText.font = fontAsset;
			}
			else
			{
				aText.font = this.font;
			}
		}
		else
		{
			aText.font = this.font;
		}
		aText.fontStyle = FontStyle.Normal;
		if (this.bold && this.italic)
		{
			aText.fontStyle = FontStyle.BoldAndItalic;
		}
		else if (this.bold)
		{
			aText.fontStyle = FontStyle.Bold;
		}
		else if (this.italic)
		{
			aText.fontStyle = FontStyle.Italic;
		}
		if (this.smallCaps || this.upperCase || (this.useSavedConfig && SaveData.Inst.smallCaps))
		{
			aText.text = aText.text.ToUpper();
		}
		if (this.lowerCase)
		{
			aText.text = aText.text.ToLower();
		}
		if (this.applyFontSize)
		{
			// The saved size offset is added only with useSavedConfig and useSavedFontSize.
			// Example: fontSize 24 with fontSizeMod -2 gives 22, and the same offset moves the
			// best-fit min and max.
			aText.fontSize = Mathf.RoundToInt((float)this.fontSize) + ((this.useSavedConfig && this.useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0);
		}
		aText.lineSpacing = this.lineSpacing;
		aText.supportRichText = this.richText;
		aText.alignment = this.alignment;
		aText.alignByGeometry = this.alignByGeometry;
		aText.horizontalOverflow = this.horizontalOverflow;
		aText.verticalOverflow = this.verticalOverflow;
		if (this.applyBestFit)
		{
			aText.resizeTextForBestFit = this.bestFit;
			aText.resizeTextMinSize = Mathf.RoundToInt((float)this.minSize) + ((this.useSavedConfig && this.useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0);
			aText.resizeTextMaxSize = Mathf.RoundToInt((float)this.maxSize) + ((this.useSavedConfig && this.useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0);
		}
		// The night or day colour from the book data needs all three flags; otherwise the asset's
		// own colour is used.
		if (this.useSavedConfig && this.useSavedColor && this.useNightColor)
		{
			aText.color = (SaveData.Inst.nightMode ? GlobalValues.BookData.nightFontColor : GlobalValues.BookData.dayFontColor);
		}
		else
		{
			aText.color = this.color;
		}
		aText.material = this.material;
		aText.raycastTarget = this.raycastTarget;
		// Registers the text for Reapply; the Contains check keeps repeated applies from adding
		// duplicates.
		if (this._texts == null)
		{
			this._texts = new List<Text>();
		}
		if (!this._texts.Contains(aText))
		{
			this._texts.Add(aText);
		}
	}

	public void Apply(TextMeshPro aText)
	{
		// Falls back to tmpFont when the saved font is off or not found.
		TMP_FontAsset fontAsset = null;
		if (this.useSavedConfig && this.useSavedFont)
		{
			TMP_FontAsset savedFontAsset = GlobalValues.GetTMPFontAsset(SaveData.Inst.font);
			if (savedFontAsset != null)
			{
				fontAsset = savedFontAsset;
			}
		}
		if (fontAsset == null)
		{
			fontAsset = this.tmpFont;
		}
		aText.font = fontAsset;
		if (this.applyFontSize)
		{
			aText.fontSize = (float)(this.fontSize + ((this.useSavedConfig && this.useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0));
		}
		Debug.Log("");
		aText.lineSpacing = this.lineSpacing;
		aText.richText = this.richText;
		aText.alignment = this.tmpAlignment;
		// TMP has only a wrap switch, so wrapping is on only when the legacy horizontal mode is
		// Wrap.
		aText.enableWordWrapping = (this.horizontalOverflow == HorizontalWrapMode.Wrap);
		aText.overflowMode = this.tmpOverflowMode;
		if (this.applyBestFit)
		{
			aText.enableAutoSizing = this.bestFit;
			aText.fontSizeMin = (float)(this.minSize + ((this.useSavedConfig && this.useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0));
			aText.fontSizeMax = (float)(this.maxSize + ((this.useSavedConfig && this.useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0));
		}
		if (this.useSavedConfig && this.useSavedColor && this.useNightColor)
		{
			aText.color = (SaveData.Inst.nightMode ? GlobalValues.BookData.nightFontColor : GlobalValues.BookData.dayFontColor);
		}
		else
		{
			aText.color = this.color;
		}
		aText.material = this.material;
		aText.raycastTarget = this.raycastTarget;
		FontStyles fontStyles = FontStyles.Normal;
		this.ApplyFontStyles(ref fontStyles);
		aText.fontStyle = fontStyles;
		if (this._tmps == null)
		{
			this._tmps = new List<TextMeshPro>();
		}
		if (!this._tmps.Contains(aText))
		{
			this._tmps.Add(aText);
		}
	}

	public void Apply(TextMeshProUGUI aText)
	{
		TMP_FontAsset fontAsset = null;
		if (this.useSavedConfig && this.useSavedFont)
		{
			TMP_FontAsset savedFontAsset = GlobalValues.GetTMPFontAsset(SaveData.Inst.font);
			if (savedFontAsset != null)
			{
				fontAsset = savedFontAsset;
			}
		}
		if (fontAsset == null)
		{
			fontAsset = this.tmpFont;
		}
		if (aText != null)
		{
			aText.font = fontAsset;
			// Child sub-meshes are given the same font asset, and their materials are refreshed so
			// they match the parent.
			foreach (TMP_SubMeshUI subMesh in aText.GetComponentsInChildren<TMP_SubMeshUI>())
			{
				subMesh.fontAsset = fontAsset;
				subMesh.RefreshMaterial();
			}
		}
		FontsRenderSettings.SetTextMeshCanvasShader(aText);
		if (this.applyFontSize)
		{
			aText.fontSize = (float)(this.fontSize + ((this.useSavedConfig && this.useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0));
		}
		aText.lineSpacing = this.lineSpacing;
		aText.richText = this.richText;
		aText.alignment = this.tmpAlignment;
		aText.enableWordWrapping = (this.horizontalOverflow == HorizontalWrapMode.Wrap);
		aText.overflowMode = this.tmpOverflowMode;
		if (this.applyBestFit)
		{
			aText.enableAutoSizing = this.bestFit;
			aText.fontSizeMin = (float)(this.minSize + ((this.useSavedConfig && this.useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0));
			aText.fontSizeMax = (float)(this.maxSize + ((this.useSavedConfig && this.useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0));
		}
		if (this.useSavedConfig && this.useSavedColor && this.useNightColor)
		{
			aText.color = (SaveData.Inst.nightMode ? GlobalValues.BookData.nightFontColor : GlobalValues.BookData.dayFontColor);
		}
		else
		{
			aText.color = this.color;
		}
		aText.material = this.material;
		aText.raycastTarget = this.raycastTarget;
		FontStyles fontStyles = FontStyles.Normal;
		this.ApplyFontStyles(ref fontStyles);
		aText.fontStyle = fontStyles;
		if (this._tmpGuis == null)
		{
			this._tmpGuis = new List<TextMeshProUGUI>();
		}
		if (!this._tmpGuis.Contains(aText))
		{
			this._tmpGuis.Add(aText);
		}
	}

	/// <summary>
	/// Unlike the legacy path, case and small caps are TMP style flags, so the string is left
	/// untouched. The flags are OR-ed, so several can be active at once.
	/// </summary>
	private void ApplyFontStyles(ref FontStyles aStyle)
	{
		if (this.bold)
		{
			aStyle |= FontStyles.Bold;
		}
		if (this.italic)
		{
			aStyle |= FontStyles.Italic;
		}
		if (this.smallCaps || (this.useSavedConfig && SaveData.Inst.smallCaps))
		{
			aStyle |= FontStyles.SmallCaps;
		}
		if (this.upperCase)
		{
			aStyle |= FontStyles.UpperCase;
		}
		if (this.lowerCase)
		{
			aStyle |= FontStyles.LowerCase;
		}
		if (this.underline)
		{
			aStyle |= FontStyles.Underline;
		}
	}

	/// <summary>
	/// Destroyed Unity objects compare equal to null, so this drops components destroyed since they
	/// were registered. Iterating backwards keeps the indices valid while removing.
	/// </summary>
	private void Clean()
	{
		if (this._texts != null)
		{
			for (int i = this._texts.Count - 1; i >= 0; i--)
			{
				if (this._texts[i] == null)
				{
					this._texts.RemoveAt(i);
				}
			}
		}
		if (this._tmps != null)
		{
			for (int j = this._tmps.Count - 1; j >= 0; j--)
			{
				if (this._tmps[j] == null)
				{
					this._tmps.RemoveAt(j);
				}
			}
		}
		if (this._tmpGuis != null)
		{
			for (int k = this._tmpGuis.Count - 1; k >= 0; k--)
			{
				if (this._tmpGuis[k] == null)
				{
					this._tmpGuis.RemoveAt(k);
				}
			}
		}
	}

	/// <summary>
	/// Apply's Contains check means re-registering during these loops does not grow the lists.
	/// </summary>
	public void Reapply()
	{
		this.Clean();
		if (this._texts != null)
		{
			for (int i = 0; i < this._texts.Count; i++)
			{
				this.Apply(this._texts[i]);
			}
		}
		if (this._tmps != null)
		{
			for (int j = 0; j < this._tmps.Count; j++)
			{
				this.Apply(this._tmps[j]);
			}
		}
		if (this._tmpGuis != null)
		{
			for (int k = 0; k < this._tmpGuis.Count; k++)
			{
				this.Apply(this._tmpGuis[k]);
			}
		}
	}

	/// <summary>
	/// Master switch for every SaveData-driven override; each specific use flag only matters when
	/// this is set.
	/// </summary>
	public bool useSavedConfig;

	public bool useSavedColor;

	public bool useSavedFont;

	public bool useSavedFontSize;

	[Header("Character")]
	public Font font;

	public TMP_FontAsset tmpFont;

	public int fontSize = 12;

	public bool applyFontSize = true;

	public bool richText;

	public bool bold;

	public bool italic;

	public bool underline;

	public bool upperCase;

	public bool lowerCase;

	public bool smallCaps;

	[Header("Paragraph")]
	public TextAnchor alignment;

	public TextAlignmentOptions tmpAlignment;

	public bool alignByGeometry;

	public HorizontalWrapMode horizontalOverflow;

	public VerticalWrapMode verticalOverflow;

	public TextOverflowModes tmpOverflowMode;

	public bool applyBestFit = true;

	public bool bestFit;

	public int minSize;

	public int maxSize;

	public float lineSpacing = 1f;

	/// <summary>
	/// Also needs useSavedConfig and useSavedColor; otherwise the color field is used.
	/// </summary>
	public bool useNightColor;

	public Color color;

	public Material material;

	public bool raycastTarget;

	/// <summary>
	/// NonSerialized keeps the runtime registries out of the asset's saved data.
	/// </summary>
	[NonSerialized]
	private List<Text> _texts;

	[NonSerialized]
	private List<TextMeshPro> _tmps;

	[NonSerialized]
	private List<TextMeshProUGUI> _tmpGuis;
}
