/*
 * Holds the settings for one operation on a URI: a copy of the configuration, the charset options,
 * the URI type from WPA, a resolvedPath and a map of URL parameters. All URL analysis runs in the
 * constructor, so the getters return its results. For stream sources it finds the input stream on
 * the connection or caches one there. The output stream set through c(WMT) is read by WPg's
 * constructor, so it must be set before WPg is built.
 */
using System;
using EvdeFenSR;

namespace rxo200P {
	internal class WPX {
		private string currentUrl;
		private int urlType;
		private string charset;
		private bool overrideCharset;
		private iBq config;
		private iii<string, string> urlParams = new iii<string, string>();
		private readonly iVj command;
		private Wq writer = null;
		private WTU resources = null;
		private WMT stream = null;
		private WMT output = null;
		private readonly yP connection;
		private readonly gV logger;

		/// <summary>
		/// Takes the address from the configuration's URI setting.
		/// </summary>
		public WPX(iVj cmd, iBq cfg) : this(cmd, cfg, cfg.bP("URI")) {}

		/// <summary>
		/// The configuration kept, read and written later is the result of keV.F(cfg).
		/// </summary>
		public WPX(iVj cmd, iBq cfg, string currenturl) {
			currentUrl = currenturl;
			command = cmd;
			connection = (yP)cmd.bf("connection");
			logger = connection.yC();
			init(keV.F(cfg));
		}

		private void init(iBq cfg) {
			config = cfg;
			charset = LF.Cp(config.bP("charset"), "utf-8");
			overrideCharset = LF.Cf(config.bP("OverrideCharset"), false);

			// Any failure in URL analysis reaches the caller as an HB through WPA.d.
			try {
				analyzeUrl(currentUrl);
			} catch (System.Exception e) {
				throw WPA.d(e);
			}
		}

		/// <summary>
		/// FTP and SFTP get host, port and path parameters. Http(s) keeps the full URL as
		/// resolvedPath and gets a new connection pool key. Local paths get native separators,
		/// streams are located, and ADL needs an account. Every other type, including 0, goes to
		/// the cloud-storage parser.
		/// </summary>
		private void analyzeUrl(string url) {
			Bg cnr = (Bg)command.bf("connection");
			urlType = WPA.A(url, connection);
			if (urlType == WPA.TYPE_FTP_ALT || urlType == WPA.TYPE_FTP) {
				urlParams = WPA.l(url);
			} else if (urlType == WPA.TYPE_SFTP) {
				urlParams = WPA.r(url);
			} else if (urlType == WPA.TYPE_HTTPS || urlType == WPA.TYPE_HTTP) {
				LF.oe(currentUrl);
				urlParams = new iii<string, string>();
                config.PN("connectionpoolkey", LF.J());
				resolvedPath = currentUrl;
			} else if (urlType == WPA.TYPE_LOCAL) {
				currentUrl = WPA.A(currentUrl);
				resolvedPath = currentUrl;
			} else if (urlType == WPA.TYPE_STREAM) {
				// A stream already cached under "STREAM" is reused. Otherwise each URL from
				// cnr.yE() is tried in turn with a limit of RowScanDepth × 2048 (1000 × 2048 =
				// 2,048,000 by default), and the first non-null stream is cached.
				cU cachedCmdResources = cnr.mJ();
				WMT cB = (WMT)cachedCmdResources.Pa("STREAM");

				if (cB == null) {
					int depth = LF.Ch(U("RowScanDepth"), 1000);
					ked<string> urlsCaselessCache = cnr.yE();
					iPi<string> searchUrls = urlsCaselessCache.l();
					try {
						while (searchUrls.MoveNext()) {
							string searchUrl = searchUrls.Current;
							cB = WMX.g(cnr.B(searchUrl), false, depth * 2048);
							if (cB != null) {
								cachedCmdResources.yC("STREAM", cB);
								break;
							}
						}
					} finally {
						// The enumerator is disposed even when WMX.g throws.
						if (searchUrls != null) {
							((IDisposable)searchUrls).Dispose();
						}
					}
				}

				stream = cB;
			} else if (urlType == WPA.TYPE_ADL) {
				OP accountPattern = new OP("adl:\\/\\/([a-zA-Z0-9]+)\\.azuredatalakestore.net@");
				string account = accountPattern.o(url).l() ? accountPattern.o(url).g(1) : config.bP("account");

				if (!LF.Sk(account)) {
					config.PN("account", account);
				} else {
					throw new HB("", "You must specify an account by specifying it in the AzureAccount connection property or in the URI like (adl://Account.azuredatalakestore.net/PathToDirectoryOrFile;)");
				}

				resolvedPath = WPR.r(url);
			} else {
				urlParams = WPA.l(urlType, url);
			}

			// resolvedPath starts as "" from its field initializer, which runs before the
			// constructor body. For FTP, SFTP and cloud types it therefore becomes remotepath
			// followed by remotefile.
			if (urlParams.ContainsKey("remotepath")) {
				resolvedPath += urlParams.F("remotepath");
			}
			if (urlParams.ContainsKey("remotefile")) {
				resolvedPath += urlParams.F("remotefile");
			}

			// One leading separator is dropped for every non-local type, so "/dir/a.txt" becomes
			// "dir/a.txt". Local paths keep it so they stay absolute.
			bool isStartingWithLocalPath = resolvedPath.StartsWith("/") || resolvedPath.StartsWith(iTq.X());
			if (urlType != WPA.TYPE_LOCAL && isStartingWithLocalPath) {
				resolvedPath = iPV.V(resolvedPath, 1);
			}
		}

		private string resolvedPath = "";

		public string U(string key) {
			string value = config.bP(key);
			return value;
		}
		public string e(string key, int defaultValue) {
			string value = config.PK(key, defaultValue);
			return value;
		}
		public string g(string key, string defaultValue) {
			string value = LF.Cp(U(key), defaultValue);
			return value;
		}
		public int Y(string key) {
			int value = config.bG(key);
			return value;
		}
		public int J(string key, int defaultValue) {
			int value = LF.Ch(config.bP(key), defaultValue);
			return value;
		}
		/// <summary>
		/// Unlike the other lookups, this one reads the parameters parsed from the URL and not the
		/// configuration.
		/// </summary>
		public string Y(string key, string defaultValue) {
			string value = LF.Cp(urlParams.F(key), defaultValue);
			return value;
		}

		/// <summary>
		/// Reads a connection property instead of the configuration.
		/// </summary>
		public string e(string key) {
			string value = connection.yD((key));
			return value;
		}

		/// <summary>
		/// Copies the URL parameter keys into a new list.
		/// </summary>
		public ked<string> d() {
			iTU keys = urlParams.m();
			ked<string> params_ = new ked<string>();
			while (keys.NH()) {
				params_.Add((string)keys.Nf());
			}
			ked<string> ret = params_;
			return ret;
		}

		public string c() {
			string url = currentUrl;
			return url;
		}

		public string A() {
			string value = charset;
			return value;
		}

		public bool e() {
			bool value = overrideCharset;
			return value;
		}

		public int Y() {
			int value = urlType;
			return value;
		}

		public string V() {
			string value = resolvedPath;
			return value;
		}

		public WMT t() {
			WMT value = stream;
			return value;
		}


		public Wq I() {
			Wq value = writer;
			return value;
		}
		public WTU F() {
			WTU value = resources;
			return value;
		}
		public void c(WMT value) {
			output = value;
		}
		public WMT Q() {
			WMT value = output;
			return value;
		}
		public iVj n() {
			iVj value = command;
			return value;
		}
		public iBq p() {
			iBq value = config;
			return value;
		}

		public gV U() {
			gV value = logger;
			return value;
		}
	}
}
