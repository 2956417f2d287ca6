/*
 * Path and URL helpers for Azure Data Lake Gen2. They trim a trailing separator, join a filesystem
 * name with a path, and build the account's DFS base URL for a given environment.
 */
using System;

namespace rxo220u
{
	internal sealed class StW
	{
		/// <summary>
		/// Trims one trailing "/" or "\". For example, "a/b/" gives "a/b".
		/// </summary>
		public static string C(string path)
		{
			string result;
			if (path.EndsWith("/") || path.EndsWith("\\"))
			{
				result = cuZ.m(path, 0, path.Length - 1);
			}
			else
			{
				result = path;
			}
			return result;
		}

		/// <summary>
		/// Puts exactly one "/" between the filesystem and the path unless the path already starts
		/// with one or is empty. For example, ("fs", "dir/a", false) gives "fs/dir/a" before pO.YC
		/// is applied.
		/// </summary>
		public static string n(string fileSystem, string path, bool leadingSlash)
		{
			string format = "{0}{1}{2}";
			string[] parts = new string[3];
			parts[0] = (leadingSlash && !fileSystem.StartsWith("/")) ? "/" : "";
			parts[0] += fileSystem;
			parts[1] = (path.StartsWith("/") || path.Length == 0) ? "" : "/";
			parts[2] = path;
			return pO.YC(pO.rr(format, parts));
		}

		public static string i(string uri, string account, string environment)
		{
			string format = "http{0}://{1}.{2}/";
			string[] parts = new string[3];
			parts[0] = (uri.StartsWith("abfss://") ? "s" : "");
			parts[1] = account;
			parts[2] = StW.GetDfsDomain(environment);
			return pO.rr(format, parts);
		}

		private static string GetDfsDomain(string environment)
		{
			string result;
			// Only USGOVT maps to the government domain. Every other value, including none, gives
			// dfs.core.windows.net.
			if (pO.QN(environment, "USGOVT"))
			{
				result = "dfs.core.usgovcloudapi.net";
			}
			else
			{
				result = "dfs.core.windows.net";
			}
			return result;
		}
	}
}
