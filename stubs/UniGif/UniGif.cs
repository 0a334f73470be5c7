// Stand-in for UniGif: reads a GIF's logical screen size, loop count, frames and frame delays from its block structure; the frame textures are blank (no LZW decoding).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class UniGif
{
	public class GifTexture
	{
		public Texture2D m_texture2d;
		public float m_delaySec;

		public GifTexture(Texture2D texture2d, float delaySec)
		{
			m_texture2d = texture2d;
			m_delaySec = delaySec;
		}
	}

	public static IEnumerator GetTextureListCoroutine(byte[] bytes, Action<List<GifTexture>, int, int, int> callback, FilterMode filterMode = FilterMode.Bilinear, TextureWrapMode wrapMode = TextureWrapMode.Clamp, bool debugLog = false)
	{
		int width, height, loopCount;
		List<float> delays = ReadFrames(bytes, out width, out height, out loopCount);
		if (delays == null)
		{
			Debug.LogError("GIF file data set error.");
			yield break;
		}
		List<GifTexture> list = new List<GifTexture>();
		foreach (float delay in delays)
		{
			Texture2D tex = new Texture2D(width, height);
			tex.filterMode = filterMode;
			tex.wrapMode = wrapMode;
			list.Add(new GifTexture(tex, delay));
			yield return null;
		}
		if (debugLog)
		{
			Debug.Log("GIF: " + width + "x" + height + ", " + list.Count + " frames, loop " + loopCount);
		}
		callback?.Invoke(list, loopCount, width, height);
	}

	private static List<float> ReadFrames(byte[] b, out int width, out int height, out int loopCount)
	{
		width = height = 0;
		loopCount = -1;
		if (b == null || b.Length < 13 || b[0] != 'G' || b[1] != 'I' || b[2] != 'F')
		{
			return null;
		}
		width = b[6] | (b[7] << 8);
		height = b[8] | (b[9] << 8);
		int p = 13 + ColorTableSize(b[10]);
		List<float> delays = new List<float>();
		float delay = 1f / 60f;
		try
		{
			while (p < b.Length && b[p] != 0x3B)
			{
				if (b[p] == 0x21)
				{
					byte label = b[p + 1];
					p += 2;
					if (label == 0xF9)
					{
						int d = b[p + 2] | (b[p + 3] << 8);
						delay = d > 0 ? d / 100f : 0.1f;
					}
					else if (label == 0xFF && b[p] == 11 && System.Text.Encoding.ASCII.GetString(b, p + 1, 8) == "NETSCAPE" && b[p + 12] >= 3 && b[p + 13] == 1)
					{
						loopCount = b[p + 14] | (b[p + 15] << 8);
					}
					p = SkipSubBlocks(b, p);
				}
				else if (b[p] == 0x2C)
				{
					p += 10 + ColorTableSize(b[p + 9]) + 1;
					p = SkipSubBlocks(b, p);
					delays.Add(delay);
					delay = 1f / 60f;
				}
				else
				{
					return null;
				}
			}
		}
		catch (IndexOutOfRangeException)
		{
			return null;
		}
		return delays;
	}

	private static int ColorTableSize(byte packed)
	{
		return (packed & 0x80) != 0 ? 3 * (1 << ((packed & 7) + 1)) : 0;
	}

	private static int SkipSubBlocks(byte[] b, int p)
	{
		while (b[p] != 0)
		{
			p += b[p] + 1;
		}
		return p + 1;
	}
}
