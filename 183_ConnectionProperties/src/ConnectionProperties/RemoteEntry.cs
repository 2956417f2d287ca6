/*
 * Pairs a path with a flag marking it as a directory, readable through accessors; the
 * parameterless constructor leaves an empty path and false.
 */
using ConnectionProperties;

namespace ConnectionProperties
{
	internal sealed class RemoteEntry
		{
			private string fullPath = "";
			private bool isDirectory = false;

			public RemoteEntry()
			{
			}
			public RemoteEntry( string path, bool directory )
			{
				fullPath = path;
				isDirectory = directory;
			}
			public string GetFullPath()
			{
				return fullPath;
			}
			public bool IsDirectoryEntry()
			{
				return isDirectory;
			}
		}
}
