/*
 * Expands a leading placeholder such as %APPDATA% or %PROGRAMFILES% in a path into a real folder
 * path. The alias table is built on the first ResolvePath call and then shared by all later
 * callers.
 */
using System;

namespace QueryEngine {
	internal class PathResolver {
		private static TypedList<PathAlias> aliases;
		private static object syncRoot = new object();

		public static string GetAppDataFolder() {
			string text = StringUtil.h();
			string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			// When the APP_POOL_ID environment variable exists, StringUtil.xT applied to a fixed
			// relative path replaces the roaming application data folder.
			if (Environment.GetEnvironmentVariable("APP_POOL_ID") != null) {
				path = StringUtil.xT("~/app_data/");
			}

			return path;
		}

		public static string ResolvePath(string s) {
			if (StringUtil.yv(s)) {
				return s;
			}

			// The lock ensures the two-entry table is built only once, even when first calls race.
			lock (syncRoot) {
				if (aliases == null) {
					aliases = new TypedList<PathAlias>();
					aliases.Add(new PathAlias("%APPDATA%", GetAppDataFolder()));
					aliases.Add(new PathAlias("%PROGRAMFILES%", GetProgramFilesFolder()));
				}
			}

			s = StringUtil.xG(s);
			// Prefixes are stored in upper case, so matching against an upper-cased copy ignores
			// case while the returned tail keeps its original case.
			string text = s.ToUpper();
			using (Cursor2<PathAlias> cursor = aliases.CreateEnumerator()) {
				while (cursor.MoveNext()) {
					PathAlias current = cursor.Current;
					if (text.StartsWith(current.Prefix)) {
						string rest = StringUtil2.S(s, current.Prefix.Length);
						if (rest.Length > 0) {
							// A prefix followed by anything other than a separator, as in
							// %APPDATA%X, ends the search, and the path is returned unchanged.
							if (rest[0] != '/' && rest[0] != '\\') {
								break;
							}

							rest = StringUtil2.S(rest, 1);
						}

						string replacement = current.Replacement;
						if (StringUtil.yv(replacement)) {
							return rest;
						} else {
							return TrimTrailingSeparator(replacement) + FileSource.k() + rest;
						}
					}
				}
			}

			return s;
		}

		private static string GetProgramFilesFolder() {
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			return folderPath;
		}

		private static string TrimTrailingSeparator(string str) {
			if (str.EndsWith("/") || str.EndsWith("\\")) {
				str = StringUtil2.C(str, 0, str.Length - 1);
			}

			return str;
		}
	}
}
