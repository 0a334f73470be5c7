/*
 * Empties a directory by deleting its files and then each subdirectory recursively. The directory
 * itself stays, and a missing path returns at once.
 */
using System.IO;
using UnityEngine;

public static class CIO
{
    /// <summary>
    /// Removes all the content of the directory pointed by aDir if it exists.
    /// </summary>
    public static void RemoveDirectoryAndAllItsContent( string aDir )
    {
        if ( !Directory.Exists( aDir ) )
            return;

        DirectoryInfo directoryInfo = new DirectoryInfo( aDir );
        foreach ( FileInfo file in directoryInfo.GetFiles() )
            file.Delete();

        foreach ( DirectoryInfo subDirectory in directoryInfo.GetDirectories() )
            Directory.Delete( subDirectory.FullName, true );
    }
}
