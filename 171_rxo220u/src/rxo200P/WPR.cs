/*
 * Resolves a configured source path into the list of files to read, and merges connection values
 * into settings before storage access. Local paths are expanded by r and the recursive g, which
 * walk wildcard folder segments one depth at a time and filter the files they find by the
 * IncludeFiles extensions. A path with a remote scheme makes r return null, which tells c to list
 * through a storage object from WTs and then filter with FilterFiles. The settings overload of r
 * checks the URI, copies connection values and hands off to ApplyStorageSettings, whose last step
 * d may add a trailing separator to each URI entry.
 */
using System;
using System.Data.Common;

namespace rxo200P {
	internal class WPR {
		/// <summary>
		/// Storage kind codes compared against the result of WPA.A. ApplyStorageSettings skips the
		/// d step only for NONE, HTTP, FTP and SFTP.
		/// </summary>
		internal const int STORAGE_NONE = 0;
		internal const int STORAGE_DROPBOX = 1;
		internal const int STORAGE_AZURE_BLOB = 2;
		internal const int STORAGE_S3 = 3;
		internal const int STORAGE_SHAREPOINT = 4;
		internal const int STORAGE_GOOGLE_DRIVE = 5;
		internal const int STORAGE_BOX = 6;
		internal const int STORAGE_WASABI = 7;
		internal const int STORAGE_FTP = 11;
		internal const int STORAGE_SFTP = 12;
		internal const int STORAGE_LOCAL = 13;
		internal const int STORAGE_AZURE_DATA_LAKE_STORE = 14;
		internal const int STORAGE_ABFS = 15;
		internal const int STORAGE_ADL = 16;
		internal const int STORAGE_HTTP = 17;
		internal const int STORAGE_SHAREPOINT_REST = 18;
		internal const int STORAGE_ONEDRIVE = 19;
		internal const int STORAGE_GCS = 20;
		internal const int STORAGE_ORACLE = 21;
		internal const int STORAGE_S3_COMPATIBLE = 22;

		/// <summary>
		/// Returns null when the caller must list remotely, which happens when LF.Sk holds for the
		/// path or A recognises its scheme. Returns a one-element array for http(s) URLs, single
		/// files, and paths that have neither a wildcard nor folder form. Otherwise it returns the
		/// files found by g.
		/// </summary>
		public static string[] r(string path, iBq settings, bool singleFile, char wildcard) {
			string[] result = null;
			if(LF.Sk(path))
			{
				return result;
			}
			if(path.StartsWith("http://") || path.StartsWith("https://"))
			{
				return new string[] { path };
			}
			string includeFiles = LF.Cp(settings.bP("IncludeFiles"), "").ToLower();
			string[] extensions = LF.Dn(includeFiles, ",");
			// A '/' after the first character switches the separator. For example, "/home/a/b.csv"
			// finds '/' at index 5 and uses '/', while "C:\data\x.csv" keeps '\\'. A lone leading
			// '/', as in "/a.csv", is not seen because the search starts at index 1.
			char separator = '\\';
			if(path.IndexOf('/', 1) > 0)
			{
				separator = '/';
			}
			// In single-file mode the path must end in '.' plus one of the IncludeFiles entries.
			// With IncludeFiles "csv,txt", the path "a.txt" passes and "a.json" throws OB.
			if(singleFile)
			{
				bool matched = false;
				foreach(string extension in extensions)
				{
					if(path.EndsWith("."+extension.ToLower()))
					{
						matched = true;
						break;
					}
				}
				if(!matched)
				{
					throw new OB("Only a single file may be specified at this time.");
				}
				return new string[] { path };
			}
			else if(A(path))
			{
				// Returning null for a remote scheme is the signal c uses to switch to storage
				// listing.
				return result;
			}
			else if(path.StartsWith("file://"))
			{
				path = LF.e(path);
			}
			// Worked case for "C:\data\*\x.csv": wildcardIndex is 8, lastSeparator is 9 and
			// lastDot is 11. So isFolder is false, wildcardInFolder is true because 8 < 9, and
			// wildcardInName is false because the last '*' comes before the last separator.
			int wildcardIndex = path.IndexOf(wildcard), lastSeparator = path.LastIndexOf(separator), lastDot = path.LastIndexOf('.');
			// isFolder holds when the last dot comes before the last separator, including when
			// there is a separator but no dot. With neither a dot nor a separator, -1 < -1 is
			// false and the path is treated as a file.
			bool isFolder = lastDot < lastSeparator, wildcardInFolder = false, wildcardInName = false;
			// A wildcard at index 0 is ignored because the test is > 0.
			if(wildcardIndex > 0)
			{
				if(isFolder || wildcardIndex < lastSeparator)
				{
					wildcardInFolder = true;
				}
				if(!isFolder && path.LastIndexOf(wildcard) > lastSeparator)
				{
					wildcardInName = true;
				}
			}
			// A path that is not a folder and has no wildcard skips listing and is returned as
			// given.
			if(isFolder || wildcardInFolder || wildcardInName)
			{
				string folder = path, pattern = "*";
				if(!isFolder && lastDot > lastSeparator)
				{
					pattern = iPV.V(path, lastSeparator + 1);
					if(wildcardInFolder)
					{
						folder = iPV.A(folder, 0, lastSeparator);
					}
				}
				string[] subfolders = new string[0];
				// For a wildcard in the folder part, folder is cut with iPV.A at wildcardIndex and
				// then at the separator before it. The remaining segments go to LF.Pj to become
				// per-depth entries for g. Whether pattern is the bare wildcard decides whether
				// that range stops at lastSeparator or runs to the end.
				if(wildcardInFolder)
				{
					folder = iPV.A(folder, 0, wildcardIndex);
					int baseSeparator = folder.LastIndexOf(separator);
					folder = iPV.A(folder, 0, baseSeparator);
					if(!pattern.Equals(""+wildcard))
					{
						subfolders = LF.Pj(iPV.A(path, baseSeparator + 1, lastSeparator), true, separator);
					}
					else
					{
						subfolders = LF.Pj(iPV.V(path, baseSeparator + 1), true, separator);
					}
				}
				else if(!isFolder && pattern.IndexOf(wildcard) >= 0)
				{
					folder = LF.Z(path);
				}
				// g fills files by recursion starting at depth 0, and the array returned comes
				// from files.F.
				ked<string> files = new ked<string>();
				g(folder, pattern, extensions, subfolders, 0, wildcard, files);
				result = files.F(typeof(string));
			}
			else
			{
				result = new string[] { path };
			}
			return result;
		}
		/// <summary>
		/// Descends one subfolders entry per depth. While depth is below subfolders.Length, every
		/// match from LF.t for that entry is visited at depth + 1. At the last depth the folder is
		/// listed with LF.V. Each file is kept when no extensions are given or when its lowercased
		/// name ends with an extension, and it is stored through LF.Xf(file, "\\", "/").
		/// </summary>
		protected internal static void g(string folder, string pattern, string[] extensions, string[] subfolders, int depth, char wildcard, ked<string> results) {
			try
			{
				if(depth < subfolders.Length)
				{
					string[] matches = LF.t(folder, subfolders[depth]);
					foreach(string match in matches)
					{
						g(match, pattern, extensions, subfolders, depth + 1, wildcard, results);
					}
				}
				else
				{
					// A pattern that is only the wildcard, or has no wildcard, is replaced with
					// "*", and the extension entries are trimmed and lowercased in place. The
					// array is shared with every recursive call and with the caller, so they all
					// see the change, and repeating it changes nothing.
					if(pattern.Equals(""+wildcard) || pattern.IndexOf(wildcard) < 0)
					{
						pattern = "*";
						for(int index = 0; index < extensions.Length; index++)
						{
							extensions[index] = extensions[index].Trim().ToLower();
						}
					}
					string[] files = LF.V(folder, pattern);
					foreach(string file in files)
					{
						if(extensions == null || extensions.Length == 0)
						{
							results.Add(LF.Xf(file, "\\", "/"));
							continue;
						}
						for(int index = 0; index < extensions.Length; index++)
						{
							if(file.ToLower().EndsWith(extensions[index]))
							{
								results.Add(LF.Xf(file, "\\", "/"));
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				// Any exception, including an OB raised by a deeper call, is wrapped in a new OB,
				// so a failure several levels down arrives wrapped once per level.
				throw new OB(ex);
			}
		}
		/// <summary>
		/// Passes the length of the l(path) prefix to iPV.V, so a path with no recognised prefix
		/// uses offset 0.
		/// </summary>
		public static string r(string path) {
			string prefix = l(path);
			string relative = iPV.V(path, prefix.Length);
			return relative;
		}
		public static string l(string path) {
			string prefix = null;
			if(path.ToLower().StartsWith("sp://https://") || path.ToLower().StartsWith("sp://http://"))
			{
				OP regex = new OP("([a-zA-Z]+:\\/\\/[a-zA-Z]+:\\/\\/(?:[^\\/])+)\\/.*");
				if(regex.k(path))
				{
					if(regex.o(path).g(1) != null)
					{
						prefix = regex.o(path).g(1) + "/";
					}
				}
			}
			else if(path.ToLower().StartsWith("ftp://") || path.ToLower().StartsWith("ftps://") || path.ToLower().StartsWith("sftp://"))
			{
				OP regex = new OP("([a-z]+:\\/\\/(?:[^\\/])+:[0-9]+)\\/.*");
				if(regex.o(path).g(1) != null)
				{
					prefix = regex.o(path).g(1) + "/";
				}
			}
			else if(path.ToLower().StartsWith("adl://"))
			{
				OP regex = new OP("adl:\\/\\/[a-zA-Z0-9]+\\.azuredatalakestore.net@");
				prefix = regex.o(path).l() ? regex.o(path).g(0) : "adl://";
			}
			else
			{
				OP regex = new OP("(^[a-z0-9]+:\\/\\/).*");
				if(regex.k(path))
				{
					prefix = regex.o(path).g(1);
				}
			}
			return LF.Cp(prefix, "");
		}
		/// <summary>
		/// Case-insensitive check for the schemes that are handled by storage listing. http, https
		/// and file paths are not in the list, so r keeps them local.
		/// </summary>
		public static bool A(string path) {
			if(LF.Sk(path))
			{
				return false;
			}
			path = path.ToLower();
			return path.StartsWith("ftp://") || path.StartsWith("ftps://") ||
				path.StartsWith("gdrive://") || path.StartsWith("box://") ||
				path.StartsWith("sp://") || path.StartsWith("sprest://") ||
				path.StartsWith("s3://") || path.StartsWith("dropbox://") ||
				path.StartsWith("azureblob://") || path.StartsWith("azuredatalakestore://") ||
				path.StartsWith("adl://") || path.StartsWith("abfs://") || path.StartsWith("abfss://") ||
				path.StartsWith("wasabi://") || path.StartsWith("sftp://") || path.StartsWith("onedrive://") || path.StartsWith("gs://") || path.StartsWith("os://");
		}
		/// <summary>
		/// The order matters. The URI is settled first, then connection values are copied into
		/// settings that are still unset, and WPc.t adds OAuth values. ApplyStorageSettings runs
		/// last because it reads those settings and may rewrite URI, which is why URI is stored
		/// twice.
		/// </summary>
		public static void r(iVj context, iBq settings, yP connection) {
			// URI is resolved through LF.Cp from the URI setting, then the connection's URI, then
			// its DataSource.
			string uri = LF.Cp(settings.bP("URI"), connection.yD("URI"));
			uri = LF.Cp(uri, connection.yD("DataSource"));
			uri = LF.Cp(uri, "");
			uri = uri.Replace("file://", "");
			// The existence probe LF.V(uri, LF.k(uri)) is skipped for URIs accepted by WTs.r().GM,
			// wildcard paths, values starting with "{", and values for which LF.oX or LF.h holds.
			// Any exception from the probe becomes an HB with a fixed message.
			if(!(WTs.r().GM(uri, connection) || uri.IndexOf('*') >= 0 || LF.oX(uri) || LF.h(uri) || uri.StartsWith("{")))
			{
				try
				{
					LF.V(uri, LF.k(uri));
				}
				catch(System.Exception)
				{
					throw new HB("Connection", "The specified data source is not valid, please make sure the file or folder exists.");
				}
			}
			settings.PN("URI", uri);
			CopySetting(connection, settings, "user");
			CopySetting(connection, settings, "password");
			CopySetting(connection, settings, "url");
			CopySetting(connection, settings, "IncludeFiles");
			CopySetting(connection, settings, "IncludeSubdirectories");
			CopySetting(connection, settings, "DirectoryRetrievalDepth");
			CopySetting(connection, settings, "OverrideCharset");
			CopySetting(connection, settings, "kerberostoken");
			if(LF.Sk(settings.bP("")))
			{
				string scheme = connection.yD("");
				if(!LF.Sk(scheme))
				{
					// KERBEROSDELEGATION, in any letter case, is stored in authscheme as
					// PROPRIETARY, and other schemes are stored unchanged.
					if(scheme.ToUpper().Equals("KERBEROSDELEGATION"))
					{
						scheme = "PROPRIETARY";
					}
					settings.PN("authscheme", scheme);
				}
			}
			WPc.t(settings, connection);
			uri = ApplyStorageSettings(uri, settings, connection, context);
			settings.PN("URI", uri);
		}
		/// <summary>
		/// Each branch adds the settings its storage kind needs. The URI is then read back from
		/// settings rather than the local uri, because the SharePoint branch and d can both rewrite
		/// it.
		/// </summary>
		private static string ApplyStorageSettings(string uri, iBq settings, yP connection, iVj context) {
			int storageType = WPA.A(uri, connection);
			if(storageType == STORAGE_BOX)
			{
				WPc.X(settings, connection);
			}
			else if(storageType == STORAGE_DROPBOX)
			{
				WPc.o(settings, connection);
			}
			else if(storageType == STORAGE_GOOGLE_DRIVE)
			{
				WPc.p(settings, connection);
			}
			else if(storageType == STORAGE_SHAREPOINT_REST)
			{
				CopySetting(connection, settings, "SharePointUrl");
			}
			else if(storageType == STORAGE_SHAREPOINT)
			{
				CopySetting(connection, settings, "SharePointUrl");
				if(uri != null && uri.ToLower().StartsWith("sp://"))
				{
					if(LF.Sk(settings.bP("user")) || LF.Sk(settings.bP("password")))
					{
						throw new HB("500", "URL, User and Password are required to connect to Sharepoint");
					}
					if(uri.EndsWith("://"))
					{
						uri = "sp://Documents/";
					}
					settings.PN("URI", uri);
				}
			}
			else if(storageType == STORAGE_S3)
			{
				WPc.Y(context, settings, connection);
			}
			else if(storageType == STORAGE_WASABI ||
				storageType == STORAGE_ORACLE ||
				storageType == STORAGE_S3_COMPATIBLE)
			{
				WPc.U(context, settings, connection, storageType);
			}
			else if(storageType == STORAGE_AZURE_BLOB)
			{
				WPc.A(settings, connection);
			}
			else if(storageType == STORAGE_AZURE_DATA_LAKE_STORE ||
				storageType == STORAGE_ABFS)
			{
				WPc.k(settings, connection);
			}
			else if(storageType == STORAGE_ADL)
			{
				WPc.Z(context, settings);
			}
			else if(storageType == STORAGE_ONEDRIVE)
			{
				WPc.wX(context, settings);
			}
			else if(storageType == STORAGE_GCS)
			{
				WPc.wI(context, settings);
			}
			if(storageType != STORAGE_NONE &&
				storageType != STORAGE_HTTP &&
				storageType != STORAGE_FTP &&
				storageType != STORAGE_SFTP)
			{
				d(context, settings, storageType);
			}
			return settings.bP("URI");
		}
		/// <summary>
		/// Writes the connection value only when LF.Sk holds for the current setting and not for
		/// the connection value, so a value already in settings is kept.
		/// </summary>
		private static void CopySetting(yP connection, iBq settings, string name) {
			string value = connection.yD(name);
			if(LF.Sk(settings.bP(name)) && !LF.Sk(value))
			{
				settings.PN(name, value);
			}
		}
		/// <summary>
		/// Same as c with '*' as the wildcard.
		/// </summary>
		public static string[] A(string path, iVj context, iBq settings, bool singleFile) {
			string[] files = c(path, context, settings, singleFile, '*');
			return files;
		}
		/// <summary>
		/// Local expansion by r comes first, and only a null result for a non-empty path leads to
		/// remote listing. The storage from WTs.r().OP is released by Ov in the finally block
		/// whether listing succeeds or throws.
		/// </summary>
		public static string[] c(string path, iVj context, iBq settings, bool singleFile, char wildcard) {
			string[] localFiles = r(path, settings, singleFile, wildcard);
			if(localFiles != null || LF.Sk(path))
			{
				return localFiles;
			}
			string includeFiles = LF.Cp(settings.bP("IncludeFiles"), "").ToLower();
			ked<string> files = new ked<string>();
			WPX request = new WPX(context, settings, path);
			WMc storage = WTs.r().OP(request);
			try
			{
				string remotePath = request.V();
				bool isFolder = remotePath.EndsWith("/");
				int lastSlash = remotePath.LastIndexOf("/");
				if(lastSlash != -1)
				{
					if(lastSlash + 1 < remotePath.Length && iPV.V(remotePath, lastSlash + 1)[0] == wildcard)
					{
						if(iPV.V(remotePath, lastSlash + 1).EndsWith(""+wildcard))
						{
							includeFiles += "," + wildcard;
						}
						isFolder = true;
						remotePath = iPV.A(remotePath, 0, lastSlash + 1);
					}
				}
				if(isFolder)
				{
					ListFolder(storage, remotePath, files);
				}
				else
				{
					// A single remote file keeps the original path rather than remotePath. NOEXT
					// is added so that a name without a '.' passes the filter.
					files.Add(path);
					includeFiles += ",NOEXT";
				}
			}
			finally
			{
				storage.Ov();
			}
			return FilterFiles(LF.Dn(includeFiles, ","), files, l(path));
		}
		private static string[] FilterFiles(string[] extensions, ked<string> files, string prefix) {
			bool includeAll = false, includeNoExtension = false;
			foreach(string extension in extensions)
			{
				if(extension.Equals("*"))
				{
					includeAll = true;
				}
				else if(extension.ToUpper().Equals("NOEXT"))
				{
					includeNoExtension = true;
				}
			}
			ked<string> filtered = new ked<string>();
			foreach(string file in files)
			{
				if(includeAll || (includeNoExtension && file.IndexOf('.') < 0))
				{
					if(file.StartsWith(prefix))
					{
						filtered.Add(file);
						continue;
					}
					else
					{
						filtered.Add(prefix + file);
						continue;
					}
				}
				foreach(string extension in extensions)
				{
					if(file.ToLower().EndsWith(extension))
					{
						if(file.StartsWith(prefix))
						{
							filtered.Add(file);
						}
						else
						{
							filtered.Add(prefix + file);
						}
						break;
					}
				}
			}
			return filtered.F(typeof(string));
		}
		/// <summary>
		/// Keeps X() of each entry for which Y() holds and whose t() key has not been seen, so
		/// repeated keys add one file. An HB during listing ends the listing and keeps what was
		/// gathered before it.
		/// </summary>
		private static void ListFolder(WMc storage, string folder, ked<string> files) {
			iii<string, string> seen = new iii<string, string>();
			try
			{
				foreach(WPB entry in storage.iq(new WPB(0, folder)))
				{
					if(entry.Y() && !seen.ContainsKey(entry.t()))
					{
						seen.d(entry.t(), "");
						files.Add(entry.X());
					}
				}
			}
			catch(HB)
			{
			}
		}
		public static void d(iVj context, iBq settings, int storageType) {
			string separator = LF.Cp(settings.bP("uriseparator"), ",");
			string[] uris = LF.Dn(LF.Xf(settings.bP("uri"), iTq.X(), "/"), separator);
			if(uris != null)
			{
				iPT builder = new iPT();
				foreach(string uri in uris)
				{
					if(builder.r() > 0)
					{
						builder.bz(separator);
					}
					if(storageType == STORAGE_LOCAL)
					{
						string localPath = WPA.A(uri);
						builder.bz(localPath);
						if(!(LF.Sk(localPath) || localPath.IndexOf('.') >= 0 || localPath.EndsWith(iTq.X()) || localPath.EndsWith(iTq.X() + "*")))
						{
							builder.bz(LF.oX(localPath) ? iTq.X() : "");
						}
					}
					else
					{
						builder.bz(uri);
						if(!(LF.Sk(uri) || uri.IndexOf('.') >= 0 || uri.EndsWith("/") || uri.EndsWith("/*")))
						{
							string[] matches = A(uri + "/", context, settings, false);
							if(matches.Length > 0)
							{
								builder.bz("/");
							}
						}
					}
				}
				settings.PN("URI", builder.ToString());
			}
		}
	}
}
