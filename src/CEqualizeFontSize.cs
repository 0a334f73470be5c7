/*
 * Gives a group of TextMeshPro texts one shared font size.
 */
using UnityEngine;

using TMPro;

public class CEqualizeFontSize : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI[] _texts;

	private void OnEnable()
	{
		FixSize();
	}

	/// <summary>
	/// Lets each text auto-fit once to find its natural size, clamps every size into the range
	/// [largest minimum, smallest maximum], then turns auto sizing off and applies the average to
	/// all. For example, sizes 20 and 30 with minimums 10 and 12 and maximums 40 and 36 average to
	/// 25. An empty array leaves nothing to change.
	/// </summary>
	public void FixSize()
	{
		float tMaxMin = 0;
		float tMinMax = float.PositiveInfinity;

		float tAverage = 0;
		
		{
			for(int i = 0; i < _texts.Length; i++)
			{
				TextMeshProUGUI tText = _texts[i];
				tText.enableAutoSizing = true;
				tText.ForceMeshUpdate();

				if(tText.fontSizeMin > tMaxMin)
				{
					tMaxMin = tText.fontSizeMin;
				}
				if(tText.fontSizeMax < tMinMax)
				{
					tMinMax = tText.fontSizeMax;
				}
			}
		}

		for(int i = 0; i < _texts.Length; i++)
		{
			TextMeshProUGUI tText = _texts[i];

			float tFontSize = tText.fontSize;
			if(tFontSize < tMaxMin)
			{
				tFontSize = tMaxMin;
			}
			else if(tFontSize > tMinMax)
			{
				tFontSize = tMinMax;
			}

			tAverage += tFontSize;
		}

		tAverage /= _texts.Length;

		for(int i = 0; i < _texts.Length; i++)
		{
			TextMeshProUGUI tText = _texts[i];
			tText.enableAutoSizing = false;
			tText.fontSize = tAverage;
		}
	}
}
