// Stand-in for Unity's UnityEngine.AudioClip: no sound is decoded; the length, samples and frequency are
// read from the WAV, Ogg Vorbis or MP3 header so that playback lasts as long as the clip.
using System;
using System.Text;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public int channels { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		internal static AudioClip FromBytes(string name, byte[] b)
		{
			AudioClip c = new AudioClip { name = name, channels = 1 };
			string head = b.Length >= 12 ? Encoding.ASCII.GetString(b, 0, 12) : "";
			if (head.StartsWith("RIFF") && head.EndsWith("WAVE"))
				c.ReadWav(b);
			else if (head.StartsWith("OggS"))
				c.ReadOgg(b);
			else
				c.ReadMp3(b);
			return c;
		}

		private void ReadWav(byte[] b)
		{
			int blockAlign = 0;
			for (int p = 12; p + 8 <= b.Length; p += 8 + BitConverter.ToInt32(b, p + 4) + (BitConverter.ToInt32(b, p + 4) & 1))
			{
				string id = Encoding.ASCII.GetString(b, p, 4);
				if (id == "fmt ")
				{
					channels = BitConverter.ToInt16(b, p + 10);
					frequency = BitConverter.ToInt32(b, p + 12);
					blockAlign = BitConverter.ToInt16(b, p + 20);
				}
				else if (id == "data" && blockAlign > 0)
				{
					samples = Math.Min(BitConverter.ToInt32(b, p + 4), b.Length - p - 8) / blockAlign;
					return;
				}
			}
		}

		private void ReadOgg(byte[] b)
		{
			int id = b.AsSpan().IndexOf(Encoding.ASCII.GetBytes("\u0001vorbis"));
			if (id < 0 || id + 16 > b.Length)
				return;
			channels = b[id + 11];
			frequency = BitConverter.ToInt32(b, id + 12);
			for (int p = b.Length - 14; p >= 0; p--)
			{
				if (b[p] == 'O' && b[p + 1] == 'g' && b[p + 2] == 'g' && b[p + 3] == 'S')
				{
					samples = (int)BitConverter.ToInt64(b, p + 6);
					return;
				}
			}
		}

		private static readonly int[] s_Mp3Rates = { 44100, 48000, 32000 };
		private static readonly int[] s_Mp3Kbps = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
		private static readonly int[] s_Mp3Kbps2 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };

		private void ReadMp3(byte[] b)
		{
			int p = 0;
			if (b.Length > 10 && b[0] == 'I' && b[1] == 'D' && b[2] == '3')
				p = 10 + (b[6] << 21 | b[7] << 14 | b[8] << 7 | b[9]);
			for (; p + 4 <= b.Length; p++)
			{
				if (b[p] != 0xFF || (b[p + 1] & 0xE6) != 0xE2)
					continue;
				int version = (b[p + 1] >> 3) & 3;
				int rateIndex = (b[p + 2] >> 2) & 3;
				int kbpsIndex = b[p + 2] >> 4;
				if (version == 1 || rateIndex == 3 || kbpsIndex == 0 || kbpsIndex == 15)
					continue;
				frequency = s_Mp3Rates[rateIndex] >> (version == 3 ? 0 : version == 2 ? 1 : 2);
				channels = (b[p + 3] >> 6) == 3 ? 1 : 2;
				int kbps = version == 3 ? s_Mp3Kbps[kbpsIndex] : s_Mp3Kbps2[kbpsIndex];
				// Samples are estimated from the byte count from this frame header to the end of
				// the file and from this one frame's bit rate, so a variable-bit-rate file gets an
				// approximate length; Unity reports the sample count of the decoded audio.
				samples = (int)((b.Length - p) * 8L * frequency / (kbps * 1000L));
				return;
			}
		}
	}
}
