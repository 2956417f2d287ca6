/*
 * Static helpers that drive a storage client through the four small interfaces nested here, each
 * of which exposes only what one helper calls. Listing and single-file transfer go through dk,
 * firewall setup through dC, proxy setup through dM and certificate setup through dV. The helpers
 * read settings from a WPX by name and turn them into setter calls or "Name=Value" configuration
 * strings. The logging helpers map numeric levels, and they drop or mask sensitive text before
 * writing to a log file. Listing detaches the event listener for its whole run, while the transfer
 * helper attaches it just before the transfer starts.
 */
using iea235;
using System;


namespace rxo200P
{
	internal sealed class WTO
	{
		internal interface dC
		{
			string OR(string setting);

			void OT();

			void iu(string host);

			void ix(int port);

			void iS(string user);

			void iT(string password);

			void iv(int type);
		}

		internal interface dM
		{
			string OR(string setting);

			void Gq(string server, int port);

			void ij(string scheme);

			void Ow(string user);

			void Of(string password);

			void OH(int sslType);

			void iz(bool value);
		}

		internal interface dV
		{
			string OR(string setting);

			void Hv(int storeType, string store, string password, string subject);

			void OD(byte[] certificate);

			void OD(string certificate);
		}

		internal interface dk
		{
			void Ox();

			void Oz();

			void iM(iyZ stream);

			void iL(iyZ stream);

			string OR(string setting);

			void iC(object listener);

			void Oj();

			int Ou();

			bool iO(int index);

			string iN(int index);

			string ii(int index);

			void Oa(string path);

			void Oy(string file);

			void OS();

			void Dispose();
		}

		public static WPB[] r(WTO.dk client, WPX settings, WPg listener, string path)
		{
			// The listener is cleared for the listing, and the finally puts it back even when
			// listing throws.
			client.iC(null);
			WPB[] result;
			try
			{
				// Only the path sent to Oa gets a leading slash; the fullPath values built below
				// use path as it was given.
				client.Oa((path.StartsWith("/") ? path : ("/" + path)));
				client.Oj();
				int count = client.Ou();
				// A result of exactly one entry whose name plus "/" satisfies LF.PC against path
				// is reported as an empty folder rather than as an entry.
				bool flag = count == 1 && LF.PC(path, client.iN(0) + "/", true);
				WPB[] entries;
				if (flag)
				{
					WPB[] empty = new WPB[0];
					result = empty;
				}
				else
				{
					entries = new WPB[count];
					for (int i = 0; i < count; i++)
					{
						string name = client.iN(i);
						bool isDirectory = client.iO(i);
						// Directories get a trailing "/": with path "docs/", a directory "img"
						// becomes "docs/img/" and a file "a.txt" becomes "docs/a.txt".
						string fullPath = path + name;
						flag = isDirectory;
						if (flag)
						{
							fullPath += "/";
						}
						// modified is -1 when LF.Sk is true for the entry's date text; otherwise
						// the text goes through HT.h(...).ey().
						long modified = !LF.Sk(client.ii(i)) ? HT.h(client.ii(i)).ey() : -1L;
						// !isDirectory is the fourth argument, so it is true for files and false
						// for folders.
						entries[i] = new WPB(settings.Y(), fullPath, name, !isDirectory, modified);
					}
					result = entries;
				}
			}
			finally
			{
				client.iC(listener);
			}
			return result;
		}

		public static void p(WTO.dk client, WPg listener, WPB file)
		{
			try
			{
				// The trailing slash is removed before X splits the path, so "/a/b/" names file
				// "b" in "/a" instead of an empty file name. The listener is attached only after
				// the path is set.
				WTO.X(client, WTO.RemoveTrailingSlash(file.X()));
				client.iC(listener);
				client.Ox();
			}
			catch (Exception ex)
			{
				// Every failure leaves as HB. A message that contains "please specify a remote
				// file", compared after ToLower, becomes "Remote file was not found."; any other
				// message is passed on as it is.
				bool flag = LF.jQ(ex).ToLower().Contains("please specify a remote file");
				if (flag)
				{
					throw new HB("", "Remote file was not found.");
				}
				throw new HB("", LF.jQ(ex));
			}
		}

		public static void X(WTO.dk client, string path)
		{
			bool flag = !path.StartsWith("/");
			if (flag)
			{
				path = "/" + path;
			}
			// Splits at the last slash, so "/a/b.txt" yields folder "/a" and file "b.txt", and the
			// ternary gives "/a/" an empty file name. For "/b.txt" lastSlash is 0, so the folder
			// comes from an empty span.
			int lastSlash = path.LastIndexOf("/");
			string folder = iPV.A(path, 0, lastSlash);
			string file = (lastSlash + 1 == path.Length) ? "" : iPV.V(path, lastSlash + 1);
			client.Oa(folder);
			client.Oy(file);
		}

		public static void r(WTO.dC client, WPX settings)
		{
			// Nothing is configured unless firewall_server passes the LF.Sk check; the port
			// defaults to 0 and the type to "".
			string server = settings.U("firewall_server");
			bool flag = !LF.Sk(server);
			if (flag)
			{
				int port = settings.J("firewall_port", 0);
				string user = settings.U("firewall_user");
				string password = settings.U("firewall_password");
				string type = settings.g("firewall_type", "");
				// OT comes first, before host and port. User and password are sent only when a
				// user is given, and then the password is sent even if it is empty.
				client.OT();
				client.iu(server);
				client.ix(port);
				flag = !LF.Sk(user);
				if (flag)
				{
					client.iS(user);
					client.iT(password);
				}
				// none maps to 0, tunnel to 1, socks4 to 2 and socks5 to 3; any other type leaves
				// iv uncalled.
				flag = iPV.n(type, "none");
				if (flag)
				{
					client.iv(0);
				}
				else
				{
					flag = iPV.n(type, "tunnel");
					if (flag)
					{
						client.iv(1);
					}
					else
					{
						flag = iPV.n(type, "socks4");
						if (flag)
						{
							client.iv(2);
						}
						else
						{
							flag = iPV.n(type, "socks5");
							if (flag)
							{
								client.iv(3);
							}
						}
					}
				}
			}
		}

		public static void s(WTO.dV client, WPX settings)
		{
			// Decides how the server certificate is given. "*" becomes the
			// AcceptAnyServerCert=true setting, text that LF.h accepts goes to OD(string), and
			// anything else goes as the bytes from LF.ji.
			string certificate = LF.Cp(settings.U("SSLClientCert"), settings.U("SSLCert"));
			bool flag = !LF.Sk(certificate);
			if (flag)
			{
				flag = certificate.Equals("*");
				if (flag)
				{
					client.OR("AcceptAnyServerCert=true");
				}
				else
				{
					flag = LF.h(certificate);
					if (flag)
					{
						client.OD(certificate);
					}
					else
					{
						client.OD(LF.ji(certificate));
					}
				}
			}
			flag = !LF.Sk(settings.U("SSLClientCert"));
			if (flag)
			{
				int storeType = LF.eo(settings.U("SSLClientCertType"));
				string store = settings.U("SSLClientCert");
				string password = settings.g("SSLClientCertPassword", "");
				string subject = settings.g("SSLClientCertSubject", "*");
				// A store type of -1 from LF.eo stops setup with an HB that quotes the raw
				// setting.
				flag = (storeType == -1);
				if (flag)
				{
					throw new HB("", "The SSLClientCertType value '" + settings.U("SSLClientCertType") + "' is invalid.");
				}
				client.Hv(storeType, store, password, subject);
			}
		}

		public static void l(WTO.dM client, WPX settings)
		{
			// sslType stays "auto" unless proxy_ssltype is present, so GetProxySslType never
			// receives null.
			string sslType = "auto";
			string server = settings.U("proxy_server");
			string autoDetect = settings.g("proxy_auto", "false").ToLower();
			// An explicit proxy and auto detection exclude each other: when proxy_auto is "true"
			// in any case, only the block further down runs.
			bool flag = !LF.Sk(server) && !autoDetect.Equals("true");
			if (flag)
			{
				string user = settings.U("proxy_user");
				string password = settings.U("proxy_password");
				string authToken = settings.U("proxy_authtoken");
				string authScheme = settings.U("proxyauthscheme");
				string configuredSslType = settings.U("proxy_ssltype");
				bool flag2 = configuredSslType != null;
				if (flag2)
				{
					sslType = configuredSslType;
				}
				client.Gq(server, settings.J("proxy_port", 0));
				flag2 = !LF.Sk(authScheme);
				if (flag2)
				{
					client.ij(authScheme.ToUpper());
				}
				flag2 = !LF.Sk(user);
				if (flag2)
				{
					client.Ow(user);
				}
				flag2 = !LF.Sk(password);
				if (flag2)
				{
					client.Of(password);
				}
				flag2 = !LF.Sk(authToken);
				if (flag2)
				{
					// The token is sent as the ProxyAuthorization configuration string, apart from
					// the Ow and Of credentials.
					client.OR("ProxyAuthorization=" + authToken);
				}
				client.OH(WTO.GetProxySslType(sslType));
			}
			flag = autoDetect.Equals("true");
			if (flag)
			{
				client.OR("RaiseProxyReadErrors=false");
				client.iz(true);
			}
		}

		/// <summary>
		/// Verbosity of 1 or less gives 0, 2 gives 1, and 3 or more gives 3, so 5 gives 3.
		/// </summary>
		public static int e(int verbosity)
		{
			int result;
			bool flag = verbosity <= 1;
			if (flag)
			{
				result = 0;
			}
			else
			{
				flag = (verbosity == 2);
				if (flag)
				{
					result = 1;
				}
				else
				{
					result = 3;
				}
			}
			return result;
		}

		/// <summary>
		/// Level 0 or less gives 1, 1 gives 2, and anything higher gives 3.
		/// </summary>
		public static int V(int level)
		{
			int result;
			bool flag = level <= 0;
			if (flag)
			{
				result = 1;
			}
			else
			{
				flag = (level == 1);
				if (flag)
				{
					result = 2;
				}
				else
				{
					result = 3;
				}
			}
			return result;
		}

		public static void F(WTO.dk client, WPX settings)
		{
			// -1 is the fallback passed to LF.Ch, and only values above it write LogLevel;
			// Verbosity 2 writes "LogLevel=1".
			int verbosity = LF.Ch(settings.U("Verbosity"), -1);
			bool flag = verbosity > -1;
			if (flag)
			{
				client.OR("LogLevel=" + WTO.e(verbosity));
			}
		}

		/// <summary>
		/// Direction 0 is labelled Client, 1 Server, and any other value Info; the line is written
		/// under category "FTP".
		/// </summary>
		public static void l(string logFile, int level, int direction, string message)
		{
			string source = "Info";
			bool flag = direction == 0;
			if (flag)
			{
				source = "Client";
			}
			else
			{
				flag = (direction == 1);
				if (flag)
				{
					source = "Server";
				}
			}
			HL.A(logFile).s(level, source + ": " + message, "FTP", (string)null);
		}

		public static void r(WPX settings, ked<string> sensitiveParameters, string logFile, int level, string message, string category)
		{
			// An HB raised while reading settings or writing is swallowed and does not reach the
			// caller; other exceptions pass through.
			try
			{
				// A body line is dropped entirely when hiding is on for its direction; the setting
				// names are read exactly as they are written here.
				bool hideRequest = LF.Cf(settings.e("hidingrequest"), false);
				bool hideResponse = LF.Cf(settings.e("hidingreponse"), false);
				bool requestHidden = hideRequest && LF.CY(category, "RequestBody");
				bool responseHidden = hideResponse && LF.CY(category, "ResponseBody");
				bool flag = requestHidden || responseHidden;
				if (flag)
				{
					return;
				}
				bool encodeAttributes = LF.Cf(settings.e("encodingsensitiveattributes"), false);
				bool encodePostData = LF.Cf(settings.e("encodingsensitivepostdata"), false);
				// Masking with sensitiveParameters applies to Info and header lines in every case,
				// to request bodies when encodingsensitivepostdata is set, and to response bodies
				// when encodingsensitiveattributes is set.
				flag = ((LF.CY(category, "Info") || LF.CY(category, "RequestHeaders") || LF.CY(category, "ResponseHeaders")) || (LF.CY(category, "RequestBody") && encodePostData) || (LF.CY(category, "ResponseBody") && encodeAttributes));
				if (flag)
				{
					message = LF.i(sensitiveParameters, message, null, false);
				}
				HL.A(logFile).s(WTO.V(level), message, "HTTP", (string)null);
			}
			catch (HB)
			{
			}
		}

		public static ked<string> n(WPX settings)
		{
			ked<string> result;
			bool flag = !LF.Sk(settings.U("sensitiveurlparams"));
			if (flag)
			{
				// Built from the comma-separated sensitiveurlparams setting; without it an empty
				// collection is returned, so callers get no null.
				result = LF.jL(LF.Dn(settings.U("sensitiveurlparams"), ","));
			}
			else
			{
				result = new ked<string>();
			}
			return result;
		}

		/// <summary>
		/// Lower-cases the value, then maps auto to 0, always to 1, never to 2 and tunnel to 3; any
		/// other value falls back to 0, like auto.
		/// </summary>
		private static int GetProxySslType(string value)
		{
			value = value.ToLower();
			int result;
			bool flag = value.Equals("auto");
			if (flag)
			{
				result = 0;
			}
			else
			{
				flag = value.Equals("always");
				if (flag)
				{
					result = 1;
				}
				else
				{
					flag = value.Equals("never");
					if (flag)
					{
						result = 2;
					}
					else
					{
						flag = value.Equals("tunnel");
						if (flag)
						{
							result = 3;
						}
						else
						{
							result = 0;
						}
					}
				}
			}
			return result;
		}

		private static string RemoveTrailingSlash(string path)
		{
			// Removes one trailing slash only, so "a/b//" becomes "a/b/".
			string result = path.EndsWith("/") ? iPV.A(path, 0, path.Length - 1) : path;
			return result;
		}
	}
}
