/*
 * Classifies connection URIs by scheme into the TYPE_ codes and turns them into a key/value map of
 * settings such as host, port, remotepath, remotefile, url and serviceprovider. A(string, yP)
 * picks the type, and FTP, SFTP and cloud-storage URIs then go to their own parser. Each of these
 * parsers hands its path part to r(string, iii) for the directory/file split and wraps any failure
 * in an HB with a format hint. The other helpers adjust path separators, reject directory-like
 * file paths and turn any exception into an HB.
 */
using System;
using EvdeFenSR;

namespace rxo200P {
	internal class WPA {
		internal const int TYPE_DROPBOX = 1;
		internal const int TYPE_AZURE_BLOB = 2;
		internal const int TYPE_AMAZON_S3 = 3;
		internal const int TYPE_SHAREPOINT = 4;
		internal const int TYPE_GOOGLE_DRIVE = 5;
		internal const int TYPE_BOX = 6;
		internal const int TYPE_WASABI = 7;
		internal const int TYPE_FTP_ALT = 8;
		internal const int TYPE_FTP = 9;
		internal const int TYPE_SFTP = 10;
		internal const int TYPE_HTTPS = 11;
		internal const int TYPE_HTTP = 12;
		internal const int TYPE_LOCAL = 13;
		internal const int TYPE_ABFS = 14;
		internal const int TYPE_ABFSS = 15;
		internal const int TYPE_ADL = 16;
		internal const int TYPE_STREAM = 17;
		internal const int TYPE_SHAREPOINT_REST = 18;
		internal const int TYPE_ONEDRIVE = 19;
		internal const int TYPE_GOOGLE_STORAGE = 20;
		internal const int TYPE_OBJECT_STORAGE = 21;
		internal const int TYPE_S3_COMPATIBLE = 22;

		/// <summary>
		/// Host is the first piece LF.Dn returns for ':'. Port is the second piece up to its first
		/// '/', and the rest from that '/' goes to r for the path split. Any exception becomes the
		/// HB format message; for example, if the second piece holds no '/', IndexOf gives -1 and
		/// Substring(0, -1) throws.
		/// </summary>
		public static iii<string, string> r(string u) {
			iii<string, string> result = new iii<string, string>();

			try {
				string url = LF.PE(u, "sftp://", "");
				string[] parts = LF.Dn(url, ":");
				int end = parts[1].IndexOf("/");
				result.d("host", parts[0]);
				result.d("port", parts[1].Substring(0, end));
				r(LF.Sj(parts[1].Substring(end)), result);
			} catch (System.Exception) {
				throw new HB("", "The '" + u + "' connection string is invalid. The only supported format is: sftp://server:port/remotePath");
			}
			return result;
		}

		public static iii<string, string> l(string u) {
			iii<string, string> result = new iii<string, string>();

			try {
				bool secure = u.ToLower().Trim().StartsWith("ftps");
				result.d("secure", (secure ? "true" : "false"));

				string url = LF.PE(u, "ftp://", "");
				url = LF.PE(url, "ftps://", "");
				string[] parts = LF.Dn(url, ":");
				int end = parts[1].IndexOf("/");
				result.d("host", parts[0]);
				result.d("port", parts[1].Substring(0, end));
				r(LF.Sj(parts[1].Substring(end)), result);
			} catch (System.Exception) {
				throw new HB("", "The '" + u + "' connection string is invalid. Possible formats are: ftp://server:port/path or ftps://server:port/path");
			}

			return result;
		}
		/// <summary>
		/// Writes remotepath and, when a file is named, remotefile into the caller's map, plus url
		/// for http/https paths. Backslashes become '/' first, so Windows-style paths split the
		/// same way.
		/// </summary>
		public static void r(string path, iii<string, string> result) {
			path = path.Replace("\\", "/");

			string baseUrl = null;

			if (path.ToLower().StartsWith("http://") || path.ToLower().StartsWith("https://")) {
				OP urlMatcher = new OP("(.+:\\/\\/(?:\\w+\\.)+\\w+)\\/.*");
				baseUrl = urlMatcher.o(path).g(1);
			}

			if (baseUrl != null) {
				result.d("url", baseUrl);
				path = iPV.V(path, baseUrl.Length + 1);
			}

			// The last '/' and the last '.' decide the split. "docs" gives remotepath "docs/" and
			// "a.txt" gives remotefile "a.txt". "dir.v1/sub" and "dir/sub/" give a remotepath
			// only, while "dir/file.txt" gives remotepath "dir/" and remotefile "file.txt".
			int idxIsPath = path.LastIndexOf("/");
			int idxIsFile = path.LastIndexOf(".");

			if (idxIsPath == -1) {
				if (idxIsFile == -1) {
					result.d("remotepath", path + "/");
				} else {
					result.d("remotefile", path);
				}
			} else if (idxIsFile < idxIsPath && (idxIsFile >= 0 || path.EndsWith("/"))) {
				result.d("remotepath", (path.EndsWith("/") ? path : path + "/"));
			} else {
				result.d("remotepath", iPV.A(path, 0, idxIsPath + 1));
				result.d("remotefile", iPV.V(path, idxIsPath + 1));
			}
		}

		/// <summary>
		/// Maps the type code to serviceprovider, which is empty for codes not listed. The part
		/// before '?' goes through r, and each query pair is stored with a lower-cased key. Any
		/// failure becomes one generic HB.
		/// </summary>
		public static iii<string, string> l(int type, string uri) {
			iii<string, string> result = new iii<string, string>();
			try {
				string provider = "";
				if (type == TYPE_AMAZON_S3) {
					provider = "AMAZON_S3";
				} else if (type == TYPE_BOX) {
					provider = "BOX";
				} else if (type == TYPE_GOOGLE_DRIVE) {
					provider = "GOOGLE_DRIVE";
				} else if (type == TYPE_SHAREPOINT) {
					provider = "SHARE_POINT";
				} else if (type == TYPE_DROPBOX) {
					provider = "DROPBOX";
				} else if (type == TYPE_AZURE_BLOB) {
					provider = "AZURE_BLOB";
				} else if (type == TYPE_WASABI) {
					provider = "WASABI";
				}
				result.d("serviceprovider", provider);
				// Everything after the first "://" is kept, and a URI without "://" is used whole.
				string path = uri.Contains("://") ? iPV.V(uri, uri.IndexOf("://") + 3) : uri;
				string[] pieces = LF.PR(path, true, "?");
				if (pieces.Length > 0) {
					r(pieces[0], result);
				} else if (provider.Equals("SHARE_POINT")) {
					result.d("remotepath", "Documents");
				}
				if (pieces.Length > 1) {
					string[] parameters = LF.PR(pieces[1], true, "&");
					foreach (string param in parameters) {
						var xpieces = LF.Dn(param, "=");
						result.d(xpieces[0].ToLower(), xpieces[1]);
					}
				}
			} catch (System.Exception) {
				throw new HB("", "Invalid CloudStorage connection string. Possible formats are: gdrive://path or box://path or s3://path or sp://path");
			}

			return result;
		}
		/// <summary>
		/// Prefixes are tested case-insensitively. The type stays 0 when LF.Sk(u) is true or when
		/// an unlisted scheme contains "://". Text wrapped in braces counts as a stream even if it
		/// contains "://", because that test runs before the local-path test.
		/// </summary>
		public static int A(string u, yP cnn) {
			int type = 0;
			if (!LF.Sk(u)) {
				string lower = u.ToLower();
				if (lower.StartsWith("https://")) {
					type = TYPE_HTTPS;
				} else if (lower.StartsWith("http://")) {
					type = TYPE_HTTP;
				} else if (lower.StartsWith("ftps://")) {
					type = TYPE_FTP;
				} else if (lower.StartsWith("ftp://")) {
					type = TYPE_FTP;
				} else if (lower.StartsWith("gdrive://")) {
					type = TYPE_GOOGLE_DRIVE;
				} else if (lower.StartsWith("box://")) {
					type = TYPE_BOX;
				} else if (lower.StartsWith("sp://")) {
					type = TYPE_SHAREPOINT;
				} else if (lower.StartsWith("sprest://")) {
					type = TYPE_SHAREPOINT_REST;
				} else if (lower.StartsWith("s3://")) {
					// url connection property does not have to be set, and the URI can be created without a service provider connection property being given.
					if(!LF.Sk(cnn.yD("URL"))) {
						type = TYPE_S3_COMPATIBLE;
					} else {
						type = TYPE_AMAZON_S3;
					}
				} else if (lower.StartsWith("dropbox://")) {
					type = TYPE_DROPBOX;
				} else if (lower.StartsWith("azureblob://")) {
					type = TYPE_AZURE_BLOB;
				} else if (lower.StartsWith("sftp://")) {
					type = TYPE_SFTP;
				} else if (lower.StartsWith("abfss://")) {
					type = TYPE_ABFSS;
				} else if (lower.StartsWith("abfs://")) {
					type = TYPE_ABFS;
				} else if (lower.StartsWith("adl://")) {
					type = TYPE_ADL;
				} else if (lower.StartsWith("wasabi://")) {
					type = TYPE_WASABI;
				} else if (lower.StartsWith("onedrive://")) {
					type = TYPE_ONEDRIVE;
				} else if (lower.StartsWith("gs://")) {
					type = TYPE_GOOGLE_STORAGE;
				} else if (lower.StartsWith("os://")) {
					type = TYPE_OBJECT_STORAGE;
				} else if (lower.StartsWith("{") && lower.EndsWith("}")) {
					type = TYPE_STREAM;
				} else if (!lower.Contains("://")) {
					type = TYPE_LOCAL;
				}
			}

			return type;
		}

		/// <summary>
		/// Rewrites separators to the one iTq.X() reports: '\' becomes '/' when it is "/", and
		/// otherwise '/' becomes '\'.
		/// </summary>
		public static string A(string s) {
			if ("/".Equals(iTq.X())) {
				return s.Replace("\\", "/");
			} else {
				return s.Replace("/", "\\");
			}
		}

		/// <summary>
		/// Rejects, with an HB coded "500", any path ending in '/' or in the iTq.X() separator,
		/// since such a path names a directory and not a file.
		/// </summary>
		public static void W(string path) {
			if (path.EndsWith("/") || path.EndsWith(iTq.X())) {
				throw new HB("500", "Invalid file path.");
			}
		}
		/// <summary>
		/// An HB is returned as it is, and anything else is wrapped with code "500" and the text
		/// from LF.jQ, so callers can always rethrow an HB.
		/// </summary>
		public static HB d(System.Exception ex) {
			if (ex is HB) {
				return (HB)ex;
			} else {
				return new HB("500", LF.jQ(ex));
			}
		}
	}
}
