// Stand-in for StandaloneFileBrowser's SFB.StandaloneFileBrowser: no dialog; the save panel answers with savePath (set by the host or a test), "" meaning cancelled.
using System;

namespace SFB
{
	public static class StandaloneFileBrowser
	{
		public static string savePath = "";

		public static void SaveFilePanelAsync(string title, string directory, string defaultName, string extension, Action<string> cb)
		{
			cb(savePath ?? "");
		}
	}
}
