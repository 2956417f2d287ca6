/*
 * Expands a path that begins with a folder alias (%APPDATA% or %PROGRAMFILES%) into the matching
 * system folder. The alias table is static and shared. It is built lazily, once, under a lock on
 * the first MapPath call, and each target is read from the environment at that moment. When
 * APP_POOL_ID is set, the application-data target comes from "~/app_data/" instead.
 */
namespace QueryEngine
{
	internal class PathResolver
	{
		private static ItemList<PathMapping> mappings;

		private static object lockObject = new object();

		public static string GetAppDataFolder()
		{
			StringUtil.L();
			string o = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

			if (System.Environment.GetEnvironmentVariable("APP_POOL_ID") != null)
			{
				o = StringUtil.Io("~/app_data/");
			}

			return o;
		}

		public static string MapPath(string a)
		{
			if (StringUtil.wF(a))
			{
				return a;
			}

			object k = null;
			// The mappings are built once and cached.
			lock (k = PathResolver.lockObject)
			{
				// Checked inside the lock so that concurrent first calls build the list only once.
				if (PathResolver.mappings == null)
				{
					PathResolver.mappings = new ItemList<PathMapping>();
					PathResolver.mappings.Add(new PathMapping("%APPDATA%", PathResolver.GetAppDataFolder()));
					PathResolver.mappings.Add(new PathMapping("%PROGRAMFILES%", PathResolver.GetProgramFilesFolder()));
				}
			}

			a = StringUtil.Il(a);
			// Aliases are upper case, so testing the upper-cased copy ignores case while the
			// original text keeps its case.
			string up = a.ToUpper();
			ColumnEnumerator<PathMapping> i = PathResolver.mappings.CreateEnumerator();
			try
			{
				while (i.MoveNext())
				{
					PathMapping m = i.Current;
					if (up.StartsWith(m.Alias))
					{
						string tc = LikeMatcher.F(a, m.Alias.Length);
						// When tc is non-empty, its first character must be a slash or backslash;
						// otherwise the path is returned as given.
						if (tc.Length > 0)
						{
							if (tc[0] == '/' || tc[0] == '\\')
							{
								tc = LikeMatcher.F(tc, 1);
							}
							else
							{
								return a;
							}
						}

						string target = m.Target;

						if (StringUtil.wF(target))
						{
							return tc;
						}

						// The trailing separator is trimmed from the target so that joining does
						// not double it.
						return PathResolver.TrimTrailingSeparator(target) + ConnectionStringBuilder.S() + tc;
					}
				}
			}
			finally
			{
				if (i != null)
				{
					((System.IDisposable)i).Dispose();
				}
			}

			return a;
		}

		private static string GetProgramFilesFolder()
		{
			string h = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
			return h;
		}

		private static string TrimTrailingSeparator(string path)
		{
			string ret;
			if (path.EndsWith("/") || path.EndsWith("\\"))
			{
				path = LikeMatcher.R(path, 0, path.Length - 1);
			}

			ret = path;
			return ret;
		}
	}

}
