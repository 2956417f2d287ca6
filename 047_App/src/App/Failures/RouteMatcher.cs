/*
 * Holds a route's path, scope, base path and alias, joins base and path into a full path, and
 * tests candidate strings against them through PathUtil.w.
 */
namespace App.Failures
{
	internal sealed class RouteMatcher
	{
		public string Path;

		public string Scope;

		public string BasePath;

		public string Alias;

		public RouteMatcher()
		{
			Path = "";
			Scope = "";
			BasePath = "";
			Alias = "";
		}

		public RouteMatcher(string path)
		{
			Path = path;
			Scope = "";
			BasePath = "";
			// Alias starts equal to path, so the alias check in Matches repeats the path check.
			Alias = path;
		}

		public RouteMatcher(string scope, string path, string basePath, string alias)
		{
			Path = path;
			Scope = scope;
			BasePath = basePath;
			Alias = alias;
		}

		public string FullPath()
		{
			string fullPath = Path;
			// The slash is added only when BasePath is non-empty and lacks one: base "/api", path
			// "users" gives "/api/users"; an empty base returns Path unchanged.
			if (BasePath.Length > 0 && !BasePath.EndsWith("/"))
			{
				fullPath = "/" + fullPath;
			}
			fullPath = BasePath + fullPath;
			return fullPath;
		}

		public bool Matches(string candidate)
		{
			// The third check passes candidate first and the full path second.
			return PathUtil.w(Alias, candidate) || PathUtil.w(Path, candidate) || PathUtil.w(candidate, FullPath());
		}
	}
}
