/*
 * Builds the path and endpoint strings used for Data Lake Gen2 requests from a file system name, a
 * relative path and the configured environment.
 */
using System;

namespace AmazonS3Metadata
{
	internal sealed class AzureUrlHelper
	{
		public static string TrimTrailingSlash(string path)
		{
			string result;
			// Removes only one trailing forward or back slash, so "dir//" becomes "dir/".
			bool flag = !path.EndsWith("/") && !path.EndsWith("\\");
			if (!flag)
			{
				result = PathMatch.Substring(path, 0, path.Length - 1);
			}
			else
			{
				result = path;
			}
			return result;
		}
		public static string BuildPath(string fileSystem, string path, bool leadingSlash)
		{
			string format = "{0}{1}{2}";
			string[] parts = new string[3];
			// For ("fs", "a/b", true) the pieces are "/fs", "/" and "a/b". An empty path adds no
			// separator, so ("fs", "", false) gives "fs" before slash normalisation.
			string prefix = (leadingSlash && !fileSystem.StartsWith("/")) ? "/" : "";
			parts[0] = prefix + fileSystem;
			parts[1] = ((path.StartsWith("/") || path.Length == 0) ? "" : "/");
			parts[2] = path;
			string result = StringUtils.NormalizeSlashes(StringUtils.FormatAll(format, parts));
			return result;
		}
		public static string BuildEndpoint(string url, string account, string environment)
		{
			string format = "http{0}://{1}.{2}/";
			string[] parts = new string[3];
			string secure = url.StartsWith("abfss://") ? "s" : "";
			parts[0] = secure;
			parts[1] = account;
			parts[2] = AzureUrlHelper.GetDfsDomain(environment);
			string result = StringUtils.FormatAll(format, parts);
			return result;
		}
		private static string GetDfsDomain(string environment)
		{
			string result;
			// Only USGOVT, compared case-insensitively, selects the government domain; USGOVTDOD
			// and every other value use the global one.
			bool flag = !StringUtils.EqualsIgnoreCase(environment, "USGOVT");
			if (!flag)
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
