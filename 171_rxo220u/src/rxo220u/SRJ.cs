/*
 * Turns a data-source path or URI into a list of file paths and fills in the connection settings a
 * storage needs. Y handles local paths. It splits a path into a base folder, a file-name pattern
 * and one folder pattern per wildcard level, then u walks those levels recursively and collects
 * files that match the lower-cased, comma-separated IncludeFiles setting. When Y returns null, G
 * opens a storage for the path and lists it, always closing the storage in a finally block.
 * FilterByExtension then keeps the matching names and prefixes each with the scheme root that
 * m(string) computes. S first writes URI and copies connection properties that the settings lack,
 * then runs the type-specific step, and finally writes the rewritten URI back.
 */
using System;

using evdefen.core;

using evdefen.odbc;
using evdefen.odbc.util.common;


namespace rxo220u {
	using mfD;
	using fBw;
	internal class SRJ
	{
		/// <summary>
		/// A null result means the path was not resolved here: either the first check on path
		/// holds, or w(path) is true in the multi-file branch. G relies on that null to fall
		/// through to remote listing. In single-file mode the path must end with "." plus one
		/// IncludeFiles entry, otherwise pS is thrown.
		/// </summary>
		public static string[] Y(string path, cOA settings, bool singleFile, char wildcard)
		{
			string[] result = null;
			if (pO.YF(path)) {
				return result;
			}

			if (path.StartsWith("http://") || path.StartsWith("https://")) {
				return new string[] { path };
			}

			string includeFiles = pO.Qf(settings.MH("IncludeFiles"), "").ToLower();
			string[] extensions = pO.bE(includeFiles, ",");
			// The search for '/' starts at index 1, so only a slash after the first character
			// selects '/'. For example "C:/data/a.csv" uses '/', while "C:\data\a.csv" and
			// "/a.csv" use '\\'.
			char separator = (((path.IndexOf('/', 1) > 0)) ? '/' : '\\');
			if (singleFile) {
				bool matched = false;
				string[] candidates = extensions;
				foreach (string extension in candidates) {
                    if (path.EndsWith("." + extension.ToLower())) {
                        matched = true;
                        break;
                    }
                }

				if (!matched) {
                    throw new pS("Only a single file may be specified at this time.");
                }

				result = new string[] { path };
			} else {
				if (!SRJ.w(path)) {
					if (path.StartsWith("file://")) {
						path = pO.O(path);
					}

					int wildcardIndex = path.IndexOf(wildcard);
					int separatorIndex = path.LastIndexOf(separator);
					int dotIndex = path.LastIndexOf('.');
					// The path counts as a folder when its last dot comes before its last
					// separator, e.g. "C:/data.v1/files" (dot 7, separator 10). With neither a dot
					// nor a separator, both indexes are -1 and the test is false.
					bool isFolder = dotIndex < separatorIndex;
					bool wildcardInFolder = false;
					bool wildcardInName = false;
					// The test uses > 0, so a wildcard at index 0 is never treated as a wildcard.
					if (wildcardIndex > 0) {
						if (isFolder || wildcardIndex < separatorIndex) {
							wildcardInFolder = true;
						}

						if (!isFolder && path.LastIndexOf(wildcard) > separatorIndex) {
							wildcardInName = true;
						}
					}

					if (isFolder || wildcardInFolder || wildcardInName) {
						string folder = path;
						string pattern = "*";
						if (!isFolder && dotIndex > separatorIndex) {
							pattern = cuZ.l(path, separatorIndex + 1);
							if (wildcardInFolder) {
								folder = cuZ.m(folder, 0, separatorIndex);
							}
						}

						// Leaving this empty makes u list only the base folder. When a folder
						// level holds a wildcard, the base folder is cut back to the separator
						// before the first wildcard, and the segments after it become the
						// per-depth folder patterns.
						string[] subfolderPatterns = new string[0];
						if (wildcardInFolder) {
							folder = cuZ.m(folder, 0, wildcardIndex);
							int parentIndex = folder.LastIndexOf(separator);
							folder = cuZ.m(folder, 0, parentIndex);
							// When the file pattern is the lone wildcard, the folder patterns take
							// the path from parentIndex + 1 to its end. Otherwise they stop at the
							// last separator, so the file-name segment is excluded.
							if (!pattern.Equals(string.Concat(wildcard))) {
								subfolderPatterns = pO.fV(cuZ.m(path, parentIndex + 1, separatorIndex), true, separator);
							} else {
								subfolderPatterns = pO.fV(cuZ.l(path, parentIndex + 1), true, separator);
							}
						} else if (!isFolder && pattern.IndexOf(wildcard) >= 0) {
							folder = pO.S(path);
						}

						JQl<string> files = new JQl<string>();
						// Depth starts at 0, so recursion begins with the first folder pattern.
						SRJ.u(folder, pattern, extensions, subfolderPatterns, 0, wildcard, files);
						result = files.A(typeof(string));
					} else {
						result = new string[] { path };
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Each call below the pattern count lists the subfolders of the current folder that match
		/// the pattern for that depth and recurses with depth + 1. At the last level it lists the
		/// files. Any exception is rethrown wrapped in pS.
		/// </summary>
		protected internal static void u(string folder, string pattern, string[] extensions, string[] subfolderPatterns, int depth, char wildcard, JQl<string> files)
		{
			try {
				if (depth < subfolderPatterns.Length) {
					string[] subfolders = pO.QQ(folder, subfolderPatterns[depth]);
					foreach (string subfolder in subfolders) {
						SRJ.u(subfolder, pattern, extensions, subfolderPatterns, depth + 1, wildcard, files);
					}
				} else {
					// A lone wildcard or a pattern with no wildcard becomes "*", so only
					// extensions filter the files. The caller's extensions array is trimmed and
					// lower-cased in place here.
					if (pattern.Equals(string.Concat(wildcard)) || pattern.IndexOf(wildcard) < 0) {
						pattern = "*";
						for (int j = 0; j < extensions.Length; j++) {
							extensions[j] = extensions[j].Trim().ToLower();
						}
					}
					string[] found = pO.QJ(folder, pattern);
					foreach (string file in found) {
						if (extensions == null || extensions.Length == 0) {
							files.Add(pO.fM(file, "\\", "/"));
						} else {
							for (int k = 0; k < extensions.Length; k++) {
								// The file name is lower-cased before the comparison, and the
								// entries are lower-cased above.
								if (file.ToLower().EndsWith(extensions[k])) {
									files.Add(pO.fM(file, "\\", "/"));
								}
							}
						}
					}
				}
			} catch (System.Exception ex) {
				throw new pS(ex);
			}
		}

		/// <summary>
		/// The root is cut off by length. m lower-cases its input, but the length stays the same,
		/// so the original casing of the remainder is kept.
		/// </summary>
		public static string K(string path)
		{
			string root = SRJ.m(path);
			string result = cuZ.l(path, root.Length);
			return result;
		}

		public static string m(string path)
		{
			string root = null;
			path = path.ToLower();
			if (path.StartsWith("sp://https://") || path.StartsWith("sp://http://")) {
				pB sharePointPattern = new pB("([a-zA-Z]+:\\/\\/[a-zA-Z]+:\\/\\/(?:[^\\/])+)(\\/.*){0,1}");
				if (sharePointPattern.G(path) && sharePointPattern.T(path).m(1) != null) {
					root = sharePointPattern.T(path).m(1) + "/";
				}
			} else if (path.StartsWith("ftp://") || path.StartsWith("ftps://") || path.StartsWith("sftp://") || path.StartsWith("webhdfs://") || path.StartsWith("webhdfss://")) {
				// The host-with-port form is tried first, so the port stays in the root. Without a
				// port, the second pattern takes everything up to the first slash after the
				// scheme.
				pB hostWithPortPattern = new pB("([a-z]+:\\/\\/(?:[^\\/])+:[0-9]+)(\\/.*){0,1}");
				if (hostWithPortPattern.G(path) && hostWithPortPattern.T(path).m(1) != null) {
					root = hostWithPortPattern.T(path).m(1) + "/";
				} else {
					pB hostPattern = new pB("([a-z]+:\\/\\/(?:[^\\/])+)(\\/.*){0,1}");
					if (hostPattern.G(path) && hostPattern.T(path).m(1) != null) {
						root = hostPattern.T(path).m(1) + "/";
					}
				}
			} else if (path.StartsWith("adl://")) {
				pB dataLakePattern = new pB("adl:\\/\\/[a-zA-Z0-9]+\\.azuredatalakestore.net@");
				root = ((!dataLakePattern.T(path).V()) ? "adl://" : dataLakePattern.T(path).m(0));
			} else if (path.StartsWith("abfs")) {
				pB fullAccountPattern = new pB("(abfs[s]{0,1}:\\/\\/[a-z0-9-]+@[a-z0-9]+\\.dfs\\.core\\.windows\\.net)(\\/.*){0,1}");
				pB fileSystemPattern = new pB("(abfs[s]{0,1}:\\/\\/[a-z0-9-]+)(\\/.*){0,1}");
				// The account-qualified form is tested first because the filesystem-only pattern
				// would also match its beginning and cut the root short.
				if (fullAccountPattern.G(path)) {
					root = fullAccountPattern.T(path).m(1) + "/";
				} else if (fileSystemPattern.G(path)) {
					root = fileSystemPattern.T(path).m(1) + "/";
				}
			} else {
				bool matched = false;
				// The first matching prefix wins. The root runs up to the first slash after the
				// prefix, or is the whole path plus "/" when there is no slash.
				string[] prefixes = new string[5] { "s3://", "wasabi://", "os://", "gs://", "ibmobjectstorage://" };
				foreach (string prefix in prefixes) {
					if (path.StartsWith(prefix)) {
						int length = prefix.Length;
						string remainder = cuZ.l(path, length);
						int slashIndex = remainder.IndexOf("/");
						if (slashIndex != -1) {
							root = cuZ.m(path, 0, length + slashIndex) + "/";
						} else {
							root = path + "/";
						}

						matched = true;
						break;
					}
				}
				if (!matched) {
					string regexPattern = "(^[a-z0-9]+:\\/\\/).*";
					pB schemePattern = new pB(regexPattern);
					if (schemePattern.G(path)) {
						root = schemePattern.T(path).m(1);
					}
				}
			}

			string result = pO.Qf(root, "");
			return result;
		}

		public static bool w(string path)
		{
			bool result = false;
			if (!pO.YF(path)) {
				Sec type = SeM.d(path, null);
				// True only when the path's type is something other than Folder, NOT_SET or HTTP.
				// Y uses this to leave such paths to remote listing.
				result = (type != Sec.Folder && type != Sec.NOT_SET && type != Sec.HTTP);
			}

			return result;
		}

		public static void U(cef context, cOA settings, Xl connection)
		{
			// With NOT_SET, ApplyConnectionSettings detects the type from the resolved URI.
			SRJ.S(Sec.NOT_SET, context, settings, connection);
		}

		public static void S(Sec type, cef context, cOA settings, Xl connection)
		{
			IV.f(settings, connection);
			string uri = SRJ.d(connection, settings);
			if (uri.StartsWith("file://")) {
				uri = uri.Replace("file://", "");
			}

			// The existence probe runs only on URIs that pass all five tests, including having no
			// '*' and not starting with "{". Any exception from the probe becomes an Af connection
			// error.
			if (!SeX.f().E(uri, connection) && uri.IndexOf('*') < 0 && !pO.WX(uri) && !pO.h(uri) && !uri.StartsWith("{")) {
				try {
					pO.QJ(uri, pO.Y(uri));
				} catch (System.Exception) {
					throw new Af("Connection", "The specified data source is not valid, please make sure the file or folder exists.");
				}
			}

			// URI is written before the copies and the type step, because later steps read it from
			// settings.
			settings.NI("URI", uri);
			SRJ.CopyIfMissing(connection, settings, "user");
			SRJ.CopyIfMissing(connection, settings, "password");
			SRJ.CopyIfMissing(connection, settings, "StorageBaseURL");
			// When no StorageBaseURL is present in either place, the connection's "url" property
			// is used.
			if (pO.YF(settings.MH("StorageBaseURL")) && !pO.YF(connection.DJ("url"))) {
				settings.NI("StorageBaseURL", connection.DJ("url"));
			}
			SRJ.CopyIfMissing(connection, settings, "IncludeFiles");
			SRJ.CopyIfMissing(connection, settings, "ExcludeFiles");
			SRJ.CopyIfMissing(connection, settings, "IncludeSubdirectories");
			SRJ.CopyIfMissing(connection, settings, "DirectoryRetrievalDepth");
			SRJ.CopyIfMissing(connection, settings, "OverrideCharset");
			SRJ.CopyIfMissing(connection, settings, "kerberostoken");
			SRJ.CopyIfMissing(connection, settings, "QuoteCharacter");
			SRJ.CopyIfMissing(connection, settings, "QuoteEscapeCharacter");

			if (pO.YF(settings.MH("authscheme"))) {
				string authScheme = connection.DJ("authscheme");
				if (!pO.YF(authScheme)) {
					// The comparison ignores case, so "kerberosDelegation" is also stored as
					// PROPRIETARY.
					if (authScheme.ToUpper().Equals("KERBEROSDELEGATION")) {
						authScheme = "PROPRIETARY";
					}

					settings.NI("authscheme", authScheme);
				}
			}

			SRS.G(settings, connection);
			// The type step may rewrite URI in settings, so its returned value is written back as
			// the final URI.
			uri = SRJ.ApplyConnectionSettings(uri, type, settings, connection, context);
			settings.NI("URI", uri);
		}

		private static string ApplyConnectionSettings(string uri, Sec type, cOA settings, Xl connection, cef context)
		{
			if (type == Sec.NOT_SET) {
				type = SeM.d(uri, connection);
			}

			if (type == Sec.OneDrive) {
				SRS.m(settings, connection);
			} else if (type == Sec.Box) {
				SRS.Gu(settings, connection);
			} else if (type == Sec.GoogleDrive) {
				SRS.A(settings, connection);
			} else if (type == Sec.SharepointOnlineREST) {
				if (pO.YF(settings.MH("StorageBaseURL")) && !pO.YF(connection.DJ("SharepointUrl"))) {
					settings.NI("StorageBaseURL", connection.DJ("SharepointUrl"));
				}
			} else if (type == Sec.SharePointSOAP) {
				if (pO.YF(settings.MH("StorageBaseURL")) && !pO.YF(connection.DJ("SharepointUrl"))) {
					settings.NI("StorageBaseURL", connection.DJ("SharepointUrl"));
				}

				if (pO.YF(settings.MH("sharepointedition")) && !pO.YF(connection.DJ("sharepointedition"))) {
					settings.NI("sharepointedition", connection.DJ("sharepointedition"));
				}

				// SOAP access throws Af unless StorageBaseURL, user and password are all present
				// after the copies above.
				if (pO.YF(settings.MH("StorageBaseURL")) || pO.YF(settings.MH("user")) || pO.YF(settings.MH("password"))) {
					throw new Af("500", "StorageBaseURL, User and Password are required to connect to Sharepoint SOAP service.");
				}

				if (uri.EndsWith("://")) {
					uri = "sp://Documents/";
				}

				settings.NI("URI", uri);

				bool useSso = pO.QN(settings.MH(""), "OKTA") || pO.QN(settings.MH(""), "ADFS") || pO.QN(settings.MH(""), "OneLogin") || pO.QN(settings.MH(""), "PingFederate");

				if (useSso) {
					if (!pO.YF(connection.DJ("SSOProperties"))) {
						Sdp.NM(connection, settings);
					}

					settings.NI("SiteURL", settings.MH("StorageBaseURL"));
					settings.NI("UseSSO", "true");
					settings.NI("Edition", "SharepointOnline");
					settings.NI("SSODomain", pO.Qf(settings.MH("SSODomain"), settings.MH("Domain")));
					SQY.q(context, settings, (tB)(object)connection);
				}
			} else if (type == Sec.SharePointOnline) {
				SRS.O(settings, connection);
			} else if (type == Sec.HDFS || type == Sec.HDFSSecure || type == Sec.IBMObjectStorage) {
				SRS.O(context, settings, connection, type);
			} else if (type == Sec.Dropbox) {
				SRS.Gs(settings, connection);
			} else if (type == Sec.AzureBlob || type == Sec.AzureDataLakeStorageGen2) {
				SRS.GL(settings, connection);
			} else if (type == Sec.AzureDataLakeStore) {
				SRS.GF(context, settings);
			} else if (type == Sec.Office365) {
				SRS.Gt(context, settings);
			} else if (type == Sec.GoogleCloudStorage) {
				SRS.GW(context, settings);
			} else if (type == Sec.s3 || type == Sec.os) {
				settings.NI("AccessKey", pO.Qf(connection.DJ("AWSAccessKey"), connection.DJ("AccessKey")));
				settings.NI("SecretKey", pO.Qf(connection.DJ("AWSSecretKey"), connection.DJ("SecretKey")));
			}

			// URI normalisation through m(context, settings, type) is skipped for NOT_SET, HTTP,
			// s3 and os.
			if (type != Sec.NOT_SET && type != Sec.HTTP && type != Sec.s3 && type != Sec.os) {
				SRJ.m(context, settings, type);
			}

			// The value is read from settings, not from the uri parameter, because the steps above
			// may have replaced it.
			string result = settings.MH("URI");
			return result;
		}

		/// <summary>
		/// An existing setting is never overwritten. The connection value is copied only when the
		/// first check on the setting holds and the second check on the value fails.
		/// </summary>
		private static void CopyIfMissing(Xl connection, cOA settings, string name)
		{
			string value = connection.DJ(name);
			if (pO.YF(settings.MH(name)) && !pO.YF(value)) {
				settings.NI(name, value);
			}
		}

		public static string[] A(string path, cef context, cOA settings, bool singleFile)
		{
			// '*' is the default wildcard for callers that do not pass one.
			string[] result = SRJ.G(path, context, settings, singleFile, '*');
			return result;
		}

		public static string[] G(string path, cef context, cOA settings, bool singleFile, char wildcard)
		{
			// A non-null local result is returned as is, so remote storage is opened only for
			// paths that Y leaves unresolved.
			string[] localFiles = SRJ.Y(path, settings, singleFile, wildcard);
			if (localFiles != null) {
				return localFiles;
			}

			if (pO.YF(path)) {
				return null;
			}

			string includeFiles = pO.Qf(settings.MH("IncludeFiles"), "").ToLower();
			JQl<string> files = new JQl<string>();
			Seh request = new Seh(context, settings, path);
			SMQ storage = SeX.f().w(request);

			try {
				bool isFolder = false;
				string location = request.T();
				isFolder = location.EndsWith("/");
				int slashIndex = location.LastIndexOf("/");
				if (slashIndex != -1 && slashIndex + 1 < location.Length && cuZ.l(location, slashIndex + 1)[0] == wildcard) {
					if (cuZ.l(location, slashIndex + 1).EndsWith(string.Concat(wildcard))) {
						includeFiles = string.Concat(includeFiles, ",", wildcard);
					}

					isFolder = true;
					location = cuZ.m(location, 0, slashIndex + 1);
				}
				if (isFolder) {
					request.b("IncludeFiles", includeFiles);
					SRJ.ListFiles(storage, location, files);
				} else {
					files.Add(path);
					// "NOEXT" is added after the lower-casing at 367, which is why
					// FilterByExtension compares it with ToUpper. It lets a single named file with
					// no dot pass the filter.
					includeFiles += ",NOEXT";
				}
			} finally {
				// The storage is closed even when the listing throws.
				storage.yI();
			}

			return SRJ.FilterByExtension(pO.bE(includeFiles, ","), files, SRJ.m(path));
		}

		/// <summary>
		/// A "*" entry includes every file, and "NOEXT" includes names with no dot. Any other file
		/// is kept at its first matching extension only, and the break keeps it from being added
		/// twice. Names that lack the root get it prefixed.
		/// </summary>
		private static string[] FilterByExtension(string[] extensions, JQl<string> files, string root)
		{
			bool includeAll = false;
			bool includeNoExtension = false;
			string[] array = extensions;
			foreach (string extension in array) {
				if (extension.Equals("*")) {
					includeAll = true;
				} else if (extension.ToUpper().Equals("NOEXT")) {
					includeNoExtension = true;
				}
			}

			JQl<string> result = new JQl<string>();
			cue<string> cue = files.U();
			try {
				while (cue.MoveNext()) {
					string file = cue.Current;
					if (includeAll || (includeNoExtension && file.IndexOf('.') < 0)) {
						if (file.StartsWith(root)) {
							result.Add(file);
						} else {
							result.Add(root + file);
						}

						continue;
					}

					array = extensions;
					foreach (string extension in array) {
						if (file.ToLower().EndsWith(extension)) {
							if (file.StartsWith(root)) {
								result.Add(file);
							} else {
								result.Add(root + file);
							}

							break;
						}
					}
				}
			} finally {
				if (cue != null) {
					cue.Dispose();
				}
			}

			return result.A(typeof(string));
		}

		/// <summary>
		/// Entries are deduplicated by the key from entry.G(). Only entries for which entry.j() is
		/// true are added. An Af thrown while listing ends the listing, and files keeps what was
		/// added so far.
		/// </summary>
		private static void ListFiles(SMQ storage, string folder, JQl<string> files)
		{
			clp<string, string> seen = new clp<string, string>();
			try {
				JQl<SeS> entries = storage.Fv(new SeS(Sec.NOT_SET, folder));
				cue<SeS> cue = entries.U();
				try {
					while (cue.MoveNext()) {
						SeS entry = cue.Current;
						if (entry.j() && !seen.ContainsKey(entry.G())) {
							seen.HJ(entry.G(), "");
							files.Add(entry.S());
						}
					}
				} finally {
					if (cue != null) {
						cue.Dispose();
					}
				}
			} catch (Af) {
			}
		}

		/// <summary>
		/// Each URI in the list is normalised, with the list split on the "uriseparator" setting
		/// when it is present, and the parts are joined again with that same separator. A trailing
		/// separator or slash is added where the item looks like a folder.
		/// </summary>
		public static void m(cef context, cOA settings, Sec type)
		{
			string uriSeparator = settings.MH("uriseparator");
			string uri = pO.fM(settings.MH("URI"), cuB.Y(), "/");
			string[] uris = (pO.YF(uriSeparator) ? new string[1] { uri } : pO.bE(uri, uriSeparator));
			if (uris != null) {
				ckS builder = new ckS();
				tB connection = (tB)context.kX("connection");
				string connectionTypeName = pO.Qf(settings.MH("ConnectionType"), connection.DJ("ConnectionType"));
				Sec connectionType = SeM.j(connectionTypeName);
				for (int i = 0; i < uris.Length; i++) {
					string item = uris[i];
					SeM.l(connectionType, item);
					if (builder.Y() > 0) {
						builder.Mg(uriSeparator);
					}

					if (type == Sec.Folder) {
						string localPath = Sen.R(item);
						builder.Mg(localPath);
						if (!pO.YF(localPath) && localPath.IndexOf('.') < 0 && !localPath.EndsWith(cuB.Y()) && !localPath.EndsWith(cuB.Y() + "*")) {
							builder.Mg((pO.WX(localPath) ? cuB.Y() : ""));
						}
					} else {
						bool hasExtension = item.Contains(".");
						if (type == Sec.SharePoint || type == Sec.FTP || type == Sec.SFTP) {
							if (pO.QN(item + "/", SRJ.m(item))) {
								item += "/";
							}

							try {
								hasExtension = new pf(item).O().Contains(".");
							} catch (System.Exception) {
							}
						}
						builder.Mg(item);
						if (!pO.YF(item) && !hasExtension && !item.EndsWith("/") && !item.EndsWith("/*")) {
							string[] children = SRJ.A(item + "/", context, settings, false);
							if (children.Length > 0) {
								builder.Mg("/");
							}
						}
					}
				}

				settings.NI("URI", builder.ToString());
			}
		}

		public static string d(Xl connection, cOA settings)
		{
			string connectionType = "";
			string uri = "";
			if (settings != null) {
				connectionType = settings.MH("ConnectionType");
				uri = settings.MH("URI");
			}

			// The nested Qf calls give the candidates in this order: settings URI, then connection
			// URI, then connection DataSource.
			uri = pO.Qf(uri, pO.Qf(connection.DJ("URI"), pO.Qf(connection.DJ("DataSource"), "")));
			connectionType = pO.Qf(connectionType, connection.DJ("ConnectionType"));
			SeM.l(SeM.j(connectionType), uri);
			string result = uri;
			return result;
		}
	}
}
