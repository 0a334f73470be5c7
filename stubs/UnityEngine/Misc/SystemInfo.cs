// Stand-in for Unity's UnityEngine.SystemInfo and NetworkReachability: the machine's own model and OS.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel
		{
			get
			{
				const string dmi = "/sys/class/dmi/id/product_name";
				return File.Exists(dmi) ? File.ReadAllText(dmi).Trim() : Environment.MachineName;
			}
		}

		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
}
