/*
 * Static file and logging helpers. b, C and V log their failures through g at level 2 and then
 * return normally, D logs a read failure and rethrows it as qo, and g swallows its own errors.
 */
using System;
namespace jwo230I {
	internal class DMP {
		/// <summary>
		/// Writes only when settings is non-null, logfile and verbosity both pass the Hw.Fe check,
		/// and Hw.Hg(verbosity, 1) is at least level. For example, a verbosity of 1 drops level-2
		/// messages. Any exception, including one from the write itself, is swallowed, so logging
		/// cannot interrupt the caller.
		/// </summary>
		protected internal static void g(fbM settings, string message, int level) {
			try {
				bool skip = settings == null || Hw.Fe(settings.dT("logfile")) || Hw.Fe(settings.dT("verbosity")) || Hw.Hg(settings.dT("verbosity"), 1) < level;
				if (!skip) {
					Tb.I(settings.dT("logfile")).e(Hw.Hg(settings.dT("verbosity"), 1), message);
				}
			}
			catch (Exception) {
			}
		}
		public static void b(fbM settings, string content, string fileName) {
			try {
				Hw.e(content, fileName);
			}
			catch (Exception) {
				DMP.g(settings, string.Format("Encountered an error when attempting to write to file {0}.", fileName), 2);
			}
		}
		/// <summary>
		/// files stays the empty array when folder fails the Hw.Fe check or listing throws, so
		/// callers can test Length without a null check of their own.
		/// </summary>
		public static string[] C(fbM settings, string folder, string pattern) {
			string[] files = new string[0];
			try {
				bool hasFolder = !Hw.Fe(folder);
				if (hasFolder) {
					files = Hw.k(folder, pattern);
				}
			}
			catch (Exception) {
				DMP.g(settings, string.Format("Encountered an error when attempting to list files in {0}.", folder), 2);
			}
			string[] result = files;
			return result;
		}
		public static void V(fbM settings, bool enabled, string folder) {
			try {
				bool skip = !enabled || Hw.Fe(folder) || Hw.FP(folder);
				if (!skip) {
					Hw.n(Hw.Ft(folder));
				}
			}
			catch (Exception) {
				DMP.g(settings, string.Format("Encountered an error when attempting to create a directory at {0}.", folder), 2);
			}
		}
		public static string D(fbM settings, string fileName) {
			try {
				return Hw.b(fileName);
			}
			catch (Exception ex) {
				DMP.g(settings, string.Format("Encountered an error when attempting to read from file {0}.", fileName), 2);
				throw new qo(Hw.ta(ex));
			}
		}
		public DMP() {
		}
	}
}
