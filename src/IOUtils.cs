/*
 * Reports whether a file can be opened for exclusive reading; any IOException, including a missing
 * file, counts as locked.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// This class contains all checks on files
/// </summary>
public static class IOUtils
{

	public static bool IsFileLocked(FileInfo file)
	{
		FileStream stream = null;
		
		try
		{
			// FileShare.None fails while any other handle is open on the file, and exceptions
			// other than IOException, such as denied access, propagate.
			stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
		}
		catch (IOException)
		{
			//the file is unavailable because it is:
			//still being written to
			//or being processed by another thread
			//or does not exist (has already been processed)
			return true;
		}
		finally
		{
			if (stream != null)
				stream.Close();
		}
		
		//file is not locked
		return false;
	}
}
