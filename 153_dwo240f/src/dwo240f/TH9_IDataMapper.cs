/*
 * Storage adapters that share one interface (VgD, IA), each mapping the same list, delete, copy,
 * move and upload calls onto a different back end or refusing the calls it cannot serve. VDC
 * drives the Drive v3 REST API: it looks up each item's Drive id through a TORVALIX helper,
 * changes parents to move, and copies folders by recreating them and sending their files in one
 * multipart batch. VDf builds one configurable HTTP request from settings (method, URL parameters,
 * body, OAuth or key signing) and keeps the last client for status and cleanup. VDI lists an S3
 * bucket page by page through continuation tokens and authenticates with either a bearer token or
 * key signing chosen at construction. VDY wraps another store and expands its listings recursively
 * to a configured depth, while VDT and VJJ are callback types: one collects listing rows, the
 * other supplies empty virtual handlers.
 */
using System;
using jWD;
using MelmeTro;
using LJ;

namespace dwo240f
{
	/// <summary>
	/// Drive-backed storage that handles only directory-type items; upload is refused.
	/// </summary>
	class VDC : VgD, IA
	{
		/// <summary>
		/// Property key that holds each item's Drive file id; CreateDirectory sets it on new
		/// folders and every request reads it back.
		/// </summary>
		private const string DriveIdProp = "GoogleDriveInternalId";

		private readonly VVO _Config;
		private readonly VVV _Logger;
		private readonly TORVALIX _Data;

		public VDC(VVO config, VVV logger)
		{
			_Config = config;
			_Logger = logger;
			// The data helper is built from the same config, so lookups and listings use the same
			// settings as the requests built by U.
			_Data = new TORVALIX(config);
		}

		public static VVg[] y()
		{
			return new[] {VVg.Directory};
		}

		public void Tr(VVD path)
		{
			// The path passed through _Data.l replaces the argument, so its GoogleDriveInternalId,
			// not the caller's item, goes to _Data.F.
			path = _Data.l(path, false);
			_Data.F(path.Iu(), path.p(DriveIdProp), _Logger, _Config.c());
		}

		public VJq Tk(VVD path)
		{
			var includeSubs = _Config.Q("IncludeSubdirectories", false);
			// Depth 0 lists one level; with IncludeSubdirectories on and no
			// DirectoryRetrievalDepth set, -1 is passed through to _Data.c.
			var depth = includeSubs ? _Config.y("DirectoryRetrievalDepth", -1) : 0;
			return _Data.c(path.Iu(), depth);
		}

		public bool TP(VVD path)
		{
			// Every exception, including one from the lookup, is reported via VVA.x and becomes
			// false, so callers see failure only as the return value.
			try
			{
				var id = _Data.l(path, false).p(DriveIdProp);

				// When id.Gh() is true no request is sent and false is returned.
				if (!id.Gh())
				{
					var req = new Ju(U(_Config.c(), $"/files/{id}?supportsAllDrives=true", _Config.QY()));
					req.R();
					return VVA.U(req.BB());
				}

				return false;
			}
			catch (Exception x)
			{
				VVA.x(_Config.QV(), x);
				return false;
			}
		}

		public void LD(VVD a, VVD b)
		{
			// The destination must not satisfy IP, since the moved item is re-parented under the
			// destination's Drive id.
			if (b.IP())
			{
				throw new EM($"[GDrive Storage][MOVE] The destination path, {b.Iu()} must point to a folder.");
			}

			// The source is looked up with true and the destination with false; the source item
			// returned here supplies both its Drive id and the Parents value removed below.
			a = _Data.l(a, true);
			var destId = _Data.l(b, false).p(DriveIdProp);

			var req = "/files/" + a.p(DriveIdProp);
			var qs = new gEA<LV>();
			qs.Add(new LV("supportsAllDrives", "true"));
			// Moving is done by adding the destination as a parent and removing the current ones
			// in one request, so the file id stays the same.
			qs.Add(new LV("addParents", destId));
			qs.Add(new LV("removeParents", a.p("Parents")));
			req += qs.QV();
			var client = new Ju(U(_Config.c(), req, _Config.QY()));
			client.e();
		}

		public void LJ(VVD path, JDW inStream)
		{
			throw new EM("The 'UPLOAD' operation is not supported for this storage.");
		}

		public void Lg(VVD srcPath, VVD destPath)
		{
			// IC selects the folder branch; anything else goes to CopyFile as a single file copy.
			if (srcPath.IC())
			{
				if (destPath.IP())
				{
					throw new EM($"[GDrive Storage][COPY] The destination path, {destPath.Iu()} must point to a folder.");
				}

				srcPath = _Data.l(srcPath, false);
				var destId = _Data.l(destPath, false).p(DriveIdProp);

				// The new folder, named after the source, exists before any child is copied, so a
				// failed batch leaves it in place for the catch block to pass to TP.
				var destItem = CreateDirectory(srcPath.IM(), destId);
				try
				{
					var srcFiles = _Data.c(srcPath.Iu(), 0);
					var fileBatch = new gEA<VVD>();
					var dirBatch = new gEA<VVD>();
					// Children are split by IP: files go into one batch request, while folders
					// recurse so each gets its own new folder first.
					foreach (var vvd in srcFiles)
					{
						if (vvd.IP())
						{
							fileBatch.Add(vvd);
						}
						else
						{
							dirBatch.Add(vvd);
						}
					}

					CopyFilesBatch(destItem, fileBatch);

					foreach (var vvd in dirBatch)
					{
						// The recursion gets destItem, the in-memory item from CreateDirectory
						// that carries only a name and the new Drive id.
						Lg(vvd, destItem); //recurse
					}
				}
				catch (RSBException x)
				{
					//attempt to clean up.
					TP(destItem);
					throw new EM($"[GDrive Storage][COPY] Failed to copy from \"{srcPath.Iu()}\" to \"{destPath.Iu()}\".\r\n{x.hx()}");
				}
			}
			else
			{
				CopyFile(srcPath, destPath);
			}
		}

		/// <summary>
		/// create a new directory
		/// </summary>
		private VVD CreateDirectory(string dirName, string destId)
		{
			var req = new Ju(U(_Config.c(), "/files?supportsAllDrives=true", _Config.QY()));
			var body = new OD();
			body.v("json/name", dirName, Wr<WP>.c);
			body.v("json/mimeType", "application/vnd.google-apps.folder", Wr<WP>.c);
			body.v("json/parents[0]", destId, Wr<WP>.c);
			req.c(body.ToString());

			var resp = new Vg().gu(req);
			var x = new Dr();
			x.f(true);
			x.p(resp);
			x.gs();
			x.C("/json/id");
			var gid = x.T().NI(true);

			// The returned item has a null path and only the Drive id property, which is enough
			// for the id lookups in LD, Lg and CopyFilesBatch.
			var di = new VVD(VVg.Directory, default(string), dirName, false);
			di.LE(DriveIdProp, gid);
			return di;
		}

		/// <summary>
		/// Copies one file through files/{id}/copy, with a JSON body naming the destination id as
		/// the only parent.
		/// </summary>
		private void CopyFile(VVD srcPath, VVD destPath)
		{
			var id = _Data.l(srcPath, false).p(DriveIdProp);
			var destId = _Data.l(destPath, false).p(DriveIdProp);
			var req = $"/files/{id}/copy?supportsAllDrives=true";
			var client = new Ju(U(_Config.c(), req, _Config.QY()));
			client.c($"{{\"parents\":[\"{destId}\"]}}");
			client.Q();
		}

		/// <summary>
		/// Packs one copy request per file into a single multipart/mixed call to the Drive batch
		/// endpoint, then throws on the first response part that carries an error.
		/// </summary>
		private void CopyFilesBatch(VVD destDir, gEA<VVD> files)
		{
			// Together with the boundary choice below, this ties a fixed "batch_guid" boundary to
			// the HTTPTestFile/GenerateHTTPTestFile settings instead of one from LA.F().
			bool boundaryFromConfig = !_Config.G("HTTPTestFile").LU(_Config.G("GenerateHTTPTestFile")).Gh();
			var req = U(_Config.c(), "", _Config.QY());
			req.jQ("https://www.googleapis.com/batch/drive/v3");

			var destId = destDir.p(DriveIdProp);
			// Every part shares one body and length, because all files go to the same destination
			// folder.
			var body = $"{{\"parents\":[\"{destId}\"]}}";
			var bodyLen = body.hj().Length;
			var batchId = 1;

			// Each embedded request needs its own Authorization header; the outer request's header
			// is not applied to the parts.
			var accessToken = _Config.QY().GetAttr("token");

			var client = new VW();
			client.S("multipart/mixed");
			client.K($"batch_{(boundaryFromConfig ? "guid" : LA.F())}"); //for consistency's sake... in order to test the built url.

			foreach (var file in files)
			{
				// Each part is a raw HTTP request (request line, headers, blank line, JSON body)
				// wrapped in application/http part headers; three files get content-id 1, 2 and 3.
				client.e($"POST https://www.googleapis.com/drive/v3/files/{file.p(DriveIdProp)}/copy?supportsAllDrives=true\r\n" +
				         $"Authorization: Bearer {accessToken}\r\n" +
				         $"Content-Length: {bodyLen}\r\n" +
				         $"Content-Type: application/json; charset=UTF-8\r\n\r\n" +
				         $"{body}").l("Content-Type: application/http").l("Content-Transfer-Encoding: binary").l("content-id: " + batchId);
				batchId++;
			}

			client.R(req);

			var batch = new Ju(req);
			var batchResp = new Vg().gu(batch);

			var mp = new Agr();
			// The response Content-Type, including its boundary, is fed to the parser before the
			// body so it can split the response into parts.
			mp.F("Content-Type: " + batch.z());
			mp.c(batchResp);
			mp.Q();

			for (int i = 0; i < mp.x(); i++)
			{
				var part = mp.H(i);
				// Parsing starts at the first '{' to skip the embedded status line and headers of
				// each part.
				var json = part.H(part.IndexOf("{"));
				var x = new Dr();
				x.f(true);
				x.p(json);
				x.gs();
				// Only parts that have both a code and a message count as failures; the first such
				// part stops the loop, so later part errors are not reported.
				if (x.T("/json/error/code") && x.T("/json/error/message"))
				{
					x.C("/json/error/code");
					var code = x.T().NI(true);
					x.C("/json/error/message");
					var message = x.T().NI(true);
					throw new RSBException(code, message);
				}
			}
		}

		public void IV()
		{
			// The logger may be null, so it is guarded; _Data is not.
			if (_Logger != null)
			{
				_Logger.H();
			}

			_Data.a();
		}

		public void Ag()
		{
			if (_Logger != null)
			{
				_Logger.c();
			}

			_Data.b();
		}

		/// <summary>
		/// Shared request builder: body is appended to the v3 base URL, so it carries a path and
		/// query such as "/files/abc?supportsAllDrives=true", and the bearer token comes from p3's
		/// "token" attribute.
		/// </summary>
		protected internal static VJ U(kE config, string body, RSBItem p3)
		{
			var req = new VJ(p3, config.WO());
			req.jQ("https://www.googleapis.com/drive/v3" + body);
			req.Q("Bearer " + p3.GetAttr("token"));
			req.Wv("application/json");
			// These paths name where Drive error JSON keeps its message and code.
			req.WB("/json/error/message");
			req.WH("/json/error/code");
			return req;
		}
	}

	/// <summary>
	/// Listing callback: n configures the request and runs it, and FireItem receives one row per
	/// /json/FileStatuses/FileStatus element, adding it to _Items.
	/// </summary>
	class VDT : RSBCallback
	{
		private VJq _Items;
		private string _Path;

		public VJq n(VVO a, string b, string c)
		{
			_Path = b;
			_Items = VVA.Lw(a);
			var p = a.QY();
			p.SetAttr("baseurl", c);
			// An empty path is sent as "/".
			p.SetAttr("Path", _Path.Length == 0 ? "/" : _Path);
			p.SetAttr("repeatelementxpath", "/json/FileStatuses/FileStatus");

			// The slash is added after the Path attribute is set, so b = "data" sends "data" but
			// names items "data/x".
			if (!_Path.Gh() && !_Path.EndsWith("/"))
			{
				_Path += "/";
			}
			a.Qg().Call(new VsC(VsL.qI.Ag), p, this);
			return _Items;
		}

		public void FireItem(RSBItem a)
		{
			var name = a.GetAttr("pathSuffix");
			bool fIsFile = (a.GetAttr("type").NL("FILE"));
			// A row whose type matches FILE and whose pathSuffix tests true for Gh is skipped.
			if (!(fIsFile && name.Gh()))
			{
				// A missing or unparsable modificationtime falls back to -1 through LO.
				_Items.Add(new VVD(VVg.HDFS, _Path + name, name, fIsFile, a.GetAttr("modificationtime").LO(-1L)));
			}
		}
	}

	/// <summary>
	/// Generic HTTP storage: reads send the configured request, TP sends DELETE, and _Client keeps
	/// the last request for TP, IV and Ag.
	/// </summary>
	class VDf : VgD, IA
	{
		private readonly VVO _Config;
		private readonly VVV _Logger;
		private Ju _Client;

		public VDf(VVO config, VVV l)
		{
			_Config = config;
			_Logger = l;
		}

		public void Tr(VVD path)
		{
			// The method is upper-cased here, which matters because x and n compare method names
			// with case-sensitive Equals.
			SendRequest(_Config.v("method", "GET").ToUpper(), path.Iu());
		}

		public VJq Tk(VVD path)
		{
			var listing = VVA.Lw(_Config);
			// The listing is a single file entry named "streamedtable" built from the path, not an
			// enumeration of the target.
			listing.Add(new VVD(_Config.H(), VVI.S(path.Iu()), "streamedtable", true));
			return listing;
		}

		public bool TP(VVD path)
		{
			try
			{
				SendRequest("DELETE", path.Iu());
				// _Client was just replaced by SendRequest, so BB reads this DELETE's response.
				return VVA.U(_Client.BB());
			}
			catch (Exception x)
			{
				VVA.x(_Config.QV(), x);
				return false;
			}
		}

		public void IV()
		{
			if (_Logger != null)
			{
				_Logger.H();
			}
			if (_Client != null)
			{
				_Client.U();
			}
		}

		public void Lg(VVD src, VVD dest)
		{
			throw new EM("The 'COPY' operation is not supported for this storage.");
		}

		public void LD(VVD src, VVD dest)
		{
			throw new EM("The 'MOVE' operation is not supported for this storage.");
		}

		public void LJ(VVD path, JDW inStream)
		{
			throw new EM("The 'UPLOAD' operation is not supported for this storage.");
		}

		public void Ag()
		{
			if (_Logger != null)
			{
				_Logger.c();
			}
			if (_Client != null)
			{
				_Client.v();
			}
		}

		public static VVg[] c()
		{
			return new[]
			{
				VVg.File,
				VVg.Blob
			};
		}

		private bool HasRequestOverrides(VJ a)
		{
			// True when any override is present: a value from _Config.d(""), or set vR, va or vE
			// values on the request, or QE/QT set with Q() true.
			return !_Config.d("").Gh()
			       || !a.vR().Gh()
			       || !a.va().Gh()
			       || (!a.QE().Gh() && a.QE().Q())
			       || (!a.QT().Gh() && a.QT().Q())
			       || !a.vE().Gh();
		}

		/// <summary>
		/// Builds the request in a fixed order: content type, then URL parameters, then body (which
		/// can fall back to those parameters), then the request that needs all of them; _Client is
		/// replaced on every call.
		/// </summary>
		private void SendRequest(string a, string b)
		{
			var version = _Config.v("version", "Disabled");
			var token = _Config.d("token");
			var data = _Config.d("data");
			var contentType = x(a, _Config.d("contenttype"));
			var xvapp = U(version, data);
			var xparams = n(a, data, contentType, version, xvapp);
			var r = n(a, b, contentType, version, token, xvapp, xparams);
			_Client = new Ju(r);
			_Client.S(_Logger);
			// A body from n wins; form variables are added only when there is none and the
			// request's y() value matches multipartformdata.
			if (!xparams.Gh())
			{
				_Client.c(xparams);
			}
			else if (r.y().NL("multipartformdata"))
			{
				if (_Config.v("formvarname") > 0)
				{
					var vars = _Config.v("formvarname");
					var vals = _Config.v("formvarvalue");

					// Names and values pair by index, so counts must match: two names and one
					// value throws before anything is added.
					if (vars != vals)
					{
						throw new EM("Mismatch between formvarname and formvarvalue parameters.");
					}

					for (int i = 0; i < vars; i++)
					{
						var varName = _Config.t("formvarname", i);
						var varValue = _Config.t("formvarvalue", i);
						_Client.c(varName, varValue);
					}
				}
			}
			_Client.U(a);
		}

		/// <summary>
		/// Arguments: method a, URL b, content type d, version e, token f, URL parameters g and
		/// body i.
		/// </summary>
		public VJ n(string a, string b, string d, string e, string f, string g, string i)
		{
			var r = new VJ(_Config.QY(), _Config.QV());
			r.jP(10000000);
			r.jQ(b);
			r.H(_Config.v("accept", ""));
			r.WB(_Config.t("errormsgxpath", 0));

			var u = b;
			if (g.Length > 0)
			{
				if (u.IndexOf('?') > 0)
				{
					u = u + "&" + g;
				}
				else
				{
					u = u + "?" + g;
				}
			}

			r.jQ(u);

			r.Wv(d);

			// Signing is first-match: OAuth needs version 1.0 or 2.0, a token and an AuthScheme
			// other than None; only otherwise are AccessKey/SecretKey used.
			if (!e.Gh() && (e.Equals("1.0") || e.Equals("2.0")) && !f.Gh() && !(_Config.d(Nc.Options.AuthScheme).NL("None")))
			{
				var op = JfC.bM(_Config.Qg());
				op.Mv(d);
				op.Jv(_Config.d("sign_method").LU("HMAC-SHA1"));
				op.Mv(d);
				op.Jb(_Config.d("custom_token_type"));
				if (g.Length > 0)
				{
					op.Jo(i);
				}
				// The signature covers the final URL u, so the parameters appended above must be
				// in place before this step.
				r.Q(JfB.K(op, a, u));
			}
			else if (!_Config.d("AccessKey").Gh() && !_Config.d("SecretKey").Gh())
			{
				if (i != null)
				{
					JCu.M(r, _Config.d("AccessKey"), _Config.d("SecretKey"), u, a, i);
				}
				else
				{
					JCu.M(r, _Config.d("AccessKey"), _Config.d("SecretKey"), u, a, "");
				}
			}

			if ((!i.Gh() && i.StartsWith("file://")) || HasRequestOverrides(r))
			{
				_Config.c().G(hD.W, "ReadFromLocalFile");
			}

			return r;
		}

		/// <summary>
		/// Joins the raw customurlparams text with the encoded paramname/paramvalue pairs, using
		/// "&amp;" between them only when both are present.
		/// </summary>
		public string U(string a, string b)
		{
			var urlParams = new JqO();
			if (!_Config.d("customurlparams").Gh())
			{
				urlParams.Pu(_Config.d("customurlparams"));
			}

			if (_Config.v("paramname") > 0)
			{
				var urlVarCount = _Config.v("paramname");
				var urlVarValCount = _Config.v("paramvalue");

				if (urlVarCount != urlVarValCount)
				{
					throw new EM("Mismatch between paramname and paramvalue parameters.");
				}

				var urlVars = new gEA<LV>();
				// Only version "1.0" sets the third flag for encoding the pairs.
				bool v2 = !(a.Gh()) && (a.Equals("1.0"));

				for (int i = 0; i < urlVarCount; i++)
				{
					var varName = _Config.t("paramname", i);
					var varValue = _Config.t("paramvalue", i);
					var p = new LV(varName, varValue);
					urlVars.Add(p);
				}

				var encoded = urlVars.b(true, false, v2);
				if (!encoded.Gh())
				{
					if (urlParams.i() > 0)
					{
						urlParams.Pu("&");
					}
					urlParams.Pu(encoded);
				}
			}

			return urlParams.ToString();
		}

		public string n(string a, string b, string d, string e, string f)
		{
			// encodepostdata defaults to true when not set.
			bool encode = _Config.d("encodepostdata").LS(true);
			string s;
			// GET returns data unchanged; a GET without data falls through to null.
			if (a.Equals("GET") && !b.Gh())
			{
				s = b;
			}
			else if (a.Equals("POST") || a.Equals("PUT") || a.Equals("PATCH"))
			{
				var sb = new JqO();
				if (!b.Gh())
				{
					if (encode && d != null && d.Equals("application/x-www-form-urlencoded"))
					{
						// Form-urlencoded data is encoded with GM for version 1.0 and with Gx
						// otherwise.
						if (!e.Gh() && e.Equals("1.0"))
						{
							sb.Pu(b.GM());
						}
						else
						{
							sb.Pu(b.Gx());
						}
					}
					else
					{
						sb.Pu(b);
					}
					s = sb.ToString();
				}
				else
				{
					// With no data, POST/PUT/PATCH reuse the URL parameters f as the body, so
					// those parameters also go in the URL through n.
					s = f;
				}
			}
			else
			{
				s = null;
			}

			return s;
		}

		public string x(string a, string b)
		{
			// Only POST, PUT and PATCH get the form-urlencoded default, and only when b.Gh() is
			// true; other methods keep b as given.
			var operationCanSetBody = a.Equals("POST") || a.Equals("PUT") || a.Equals("PATCH");
			if (operationCanSetBody && b.Gh())
			{
				return "application/x-www-form-urlencoded";
			}

			return b;
		}
	}

	/// <summary>
	/// S3 storage that supports only Tr and Tk; the auth mode is fixed at construction, and
	/// construction throws when settings are incomplete.
	/// </summary>
	sealed class VDI : VgD, IA
	{
		private readonly VVO _Config;
		private readonly VVV _Logger;
		private readonly string _Region;
		private readonly string _AccessKey;
		private readonly string _SecretKey;
		private readonly RSBContext _Context;
		private readonly string _Bucket;
		private Ju _Client;
		private enum AuthMode : byte
		{
			OAuth,
			AuthV4
		}

		private readonly AuthMode _AuthType;

		/// <summary>
		/// Collects the rows of each list page into a shared collection; NextToken returns
		/// rows@next from the most recent row.
		/// </summary>
		private sealed class ListCallback : RSBCallback
		{
			private readonly VJq _Items;
			private string _Token;
			public ListCallback(VJq q)
			{
				_Items = q;
			}

			public void FireItem(RSBItem a)
			{
				_Token = a.GetAttr("rows@next");

				var date = -1L;
				try
				{
					var dStr = a.GetAttr("lastmodified");
					if (!dStr.Gh())
					{
						date = Af.a(dStr).DC();
					}
				}
				catch (Exception) { }

				// Object rows carry key; folder rows from a delimited listing fall back through LU
				// to Prefix.
				var path = a.GetAttr("key").LU(a.GetAttr("Prefix"));
				if (path.Gh()) { return; }

				// A trailing '/' marks a folder, so "a/b/" is a folder and "a/b/c.txt" a file; the
				// name keeps only the text after the last remaining '/'.
				var isFile = path[path.Length - 1] != '/';
				var name = isFile ? path : path.Q(0, path.Length - 1);
				var lastSlashIndex = name.LastIndexOf("/");
				if (lastSlashIndex != -1)
				{
					name = name.H(lastSlashIndex + 1);
				}

				var vfile = new VVD(VVg.AmazonS3, path, name, isFile, date);
				_Items.Add(vfile);
			}

			public VJq Items() { return _Items; }
			public string NextToken() { return _Token; }
		}

		internal VDI(VVO config, VVV l)
		{
			_Logger = l;
			_Config = config;
			_Context = config.Qg();
			_AccessKey = _Config.G("AccessKey");
			_SecretKey = _Config.G("SecretKey");
			_Region = _Config.G("Region");
			_Bucket = _Config.U("BucketName");
			// Must run last, since it checks the region and keys read above.
			_AuthType = ResolveAuthType();
		}

		public static VVg[] Q()
		{
			return new[] {VVg.AmazonS3};
		}

		public void Tr(VVD path)
		{
			var url = JhX.Q(_Region, _Bucket, path.Iu(), String.Empty);
			SendRequest(_AuthType, url, _Logger);
		}

		public VJq Tk(VVD path)
		{
			var item = _Context.CreateItem();
			LA.bP(_Config.QY(), item, false);

			// With subdirectories wanted at any nonzero depth the delimiter is left out, so S3
			// returns every key under the prefix in one flat listing.
			var forceFlatList = _Config.Q("IncludeSubdirectories", false) && _Config.y("DirectoryRetrievalDepth", -1) != 0;

			var files = VVA.Lw(_Config);
			var callb = new ListCallback(files);
			var key = path.Iu();
			bool hasKey = !key.Gh();
			// The trailing slash limits the prefix to the folder: "docs" lists "docs/..." but not
			// "docs2/...".
			if (hasKey && !key.EndsWith("/")) { key += "/"; }

			string token = null;
			// One item and callback serve every page, so rows from all pages end up in one
			// collection; the loop ends when a page leaves no token.
			do {
				var quargs = new gEA<LV>();
				quargs.Add(new LV("list-type", "2"));
				if (hasKey) { quargs.Add(new LV("prefix", key)); }
				if (!token.Gh()) { quargs.Add(new LV("continuation-token", token)); }
				if (!forceFlatList) { quargs.Add(new LV("delimiter", "/")); }

				var url = JhX.Q(_Region, _Bucket, "", quargs.aa(true));
				item.SetAttr("url", url);
				item.SetAttr("disablePageProvider", "true");
				if (_AuthType == AuthMode.AuthV4) {
					item.SetAttr("AccessKey", _AccessKey);
					item.SetAttr("SecretKey", _SecretKey);
					item.SetAttr("Region", _Region);
				}

				_Context.Call(new JhI(), item, callb);
				token = callb.NextToken();
			} while (token.Gh() == false);

			return callb.Items();
		}

		public void IV()
		{
			if (_Logger != null)
			{
				_Logger.H();
			}

			if (_Client != null)
			{
				_Client.U();
			}
		}

		public bool TP(VVD a)
		{
			throw new EM("The 'DELETE' operation is not supported for this storage.");
		}

		public void Lg(VVD a, VVD b)
		{
			throw new EM("The 'COPY' operation is not supported for this storage.");
		}

		public void LD(VVD a, VVD b)
		{
			throw new EM("The 'MOVE' operation is not supported for this storage.");
		}

		public void LJ(VVD path, JDW inStream)
		{
			throw new EM("The 'UPLOAD' operation is not supported for this storage.");
		}

		public void Ag()
		{
			if (_Logger != null)
			{
				_Logger.c();
			}

			if (_Client != null)
			{
				_Client.v();
			}
		}


		/// <summary>
		/// Builds a JSON request with the error paths /json/message and /json/code, then
		/// authenticates by the resolved mode.
		/// </summary>
		private void SendRequest(AuthMode authMode, string url, VVV logger)
		{
			var req = new VJ(_Config.QY(), _Config.QV());
			req.H("application/json");
			var errnodeNames = new DPL<string, string[]>();
			errnodeNames.e("errormessagepath", new[] { "/json/message" });
			errnodeNames.e("errorcodepath", new[] { "/json/code" });
			req.Wy(errnodeNames);

			req.jQ(url);
			if (authMode == AuthMode.AuthV4)
			{
				JhX.t(req, url, _AccessKey, _SecretKey, _Region);
			}
			else if (authMode == AuthMode.OAuth)
			{
				req.Q("Bearer " + _Config.d("token"));
			}

			_Client = new Ju(req);
			try
			{
				if (logger != null)
				{
					_Client.S(logger);
				}
				_Client.c();
			}
			finally
			{
				// The client is closed through v even when the call throws.
				_Client.v();
			}
		}

		/// <summary>
		/// The region is checked first; then AuthScheme OAUTH needs a token and HMAC needs both
		/// keys; any other scheme throws. All errors carry code "500".
		/// </summary>
		private AuthMode ResolveAuthType()
		{
			if (_Region.Gh())
			{
				throw new RSBException("500", "A region could not be resolved for this bucket.");
			}
			else if (_Config.G(Nc.Options.AuthScheme).NL("OAUTH"))
			{
				if (_Config.d("token").Gh())
				{
					throw new RSBException("500", "Access Token is null.");
				}
				return AuthMode.OAuth;
			}
			else if (_Config.G(Nc.Options.AuthScheme).NL("HMAC"))
			{
				if (_AccessKey.Gh())
				{
					throw JCE.x("500", "An Access Key must be specified.", new object[0]);
				}
				if (_SecretKey.Gh())
				{
					throw JCE.x("500", "A Secret Key must be specified.", new object[0]);
				}
				return AuthMode.AuthV4;
			}
			throw new RSBException("500", "Please select an auth scheme in order to authenticate. Check documentation for more info.");
		}
	}

	/// <summary>
	/// Decorator: every call forwards to _Inner, and only Tk adds recursive expansion.
	/// </summary>
	sealed class VDY : VgD, IA
	{
		/// <summary>
		/// Per-call state, reset at the start of each Tk call and read by AddRecursive.
		/// </summary>
		private VJq _Results;
		private bool _IncludeSubs;
		private int _MaxDepth;
		private readonly VgD _Inner;
		private readonly VVO _Config;

		public VDY(VgD wrapped, VVO config)
		{
			_Inner = wrapped;
			_Config = config;
		}

		public void Tr(VVD path)
		{
			_Inner.Tr(path);
		}

		public VJq Tk(VVD path)
		{
			_Results = VVA.i();
			_IncludeSubs = _Config.d("IncludeSubdirectories").LS(false);
			// -1 means no depth limit.
			_MaxDepth = _Config.d("DirectoryRetrievalDepth").LQ(-1);
			AddRecursive(_Inner.Tk(path), 0);
			return _Results;
		}

		public void IV()
		{
			_Inner.IV();
		}

		public bool TP(VVD a)
		{
			return _Inner.TP(a);
		}

		public void Lg(VVD a, VVD b)
		{
			_Inner.Lg(a, b);
		}

		public void LD(VVD a, VVD b)
		{
			_Inner.LD(a, b);
		}

		public void LJ(VVD path, JDW inStream)
		{
			_Inner.LJ(path, inStream);
		}

		public void Ag()
		{
			_Inner.Ag();
		}

		/// <summary>
		/// Adds items in pre-order and descends into items that fail IP; with depth limit 1,
		/// top-level folders are expanded once and their subfolders are listed but not expanded.
		/// </summary>
		private void AddRecursive(gEA<VVD> items, int depth)
		{
			foreach (var item in items)
			{
				_Results.Add(item);
				if (!item.IP() && _IncludeSubs && (_MaxDepth == -1 || depth < _MaxDepth))
				{
					AddRecursive(_Inner.Tk(item), depth + 1);
				}
			}
		}
	}

	/// <summary>
	/// Base callback that implements many handler interfaces with empty virtual methods, so
	/// subclasses override only the events they need.
	/// </summary>
	abstract class VJJ : VDX, JCW, JCV, VDh, Jg, Js, VDZ, fY, fI, VJs, VJg, VJD
	{
		protected VJJ() { }
		public virtual void g(string dirName, string name, int code, string text, long size, string value, string attribute, string owner, string group, bool isDir, bool flag, int count) { }

		public virtual void WL(string name, int size, int limit) { }

		public virtual void gA(string code, string text, string value, string attribute) { }

		public virtual void fW(byte[] data) { }

		public virtual void gs(int code, string text) { }

		public virtual void r(string name, int code, string text) { }

		public virtual void gD(string name, string code, string text, bool isDir, int count) { }

		public virtual void fO(byte[] data) { }

		public void DC(string name, bool isDir, long size, string text)
		{
			// The non-virtual overloads DC and gg fill the missing arguments with null or false
			// and forward to u, so overriding u covers both.
			u(null, name, isDir, size, text, false);
		}

		public void gg(string dirName, string name, bool isDir, long size, string text)
		{
			u(dirName, name, isDir, size, text, false);
		}

		public virtual void u(string dirName, string name, bool isDir, long size, string text, bool flag) { }

		public virtual void gg(int code, string text) { }

		public virtual void s(string name, string text, string attribute, string owner, string group, string dirName, string kind, bool isDir) { }

		public void gs(int code)
		{
			// gs(int) forwards to Wq, gD(int, string) to DY, gD(int) to WE and V to A, each with
			// null for the arguments it lacks.
			Wq(code, null, null);
		}

		public virtual void Wq(int code, string text, string detail) { }

		public void gD(int code, string text)
		{
			DY(code, text, null, null);
		}

		public virtual void DY(int code, string text, string reason, string source) { }

		public virtual void DP(int code, int index, bool[] flags) { }

		public virtual void gJ(string name, string code) { }

		public virtual void k(int index, string key, string text) { }

		public virtual void JB(string id, string text) { }

		public virtual void gJ(string dirName, string name, string text, string owner, string group) { }

		public virtual void s(string name, string dirName, string text, long size, string code, string value, string attribute, string owner, string group, bool isDir, bool flag) { }

		public virtual void LW(int code, string text) { }

		public virtual void J(int code, string text, string detail, long size, string value, string attribute, string owner) { }

		public virtual void fV(string id) { }

		public virtual void JN(string id, string text) { }

		public virtual void gq(int code, long offset, long length, int count) { }

		public virtual void gV(string name, bool[] flags) { }

		public virtual void q(string name, string text, string detail, int index, string url, long size, string tag) { }

		public virtual void fD(string[] names) { }

		public virtual void gs(string name, string text, string detail, string[] values, bool isDir) { }

		public virtual void O(byte[] data, string text, string detail, string key, string target, string url, bool[] flags) { }

		public virtual void fJ(string query) { }

		public virtual void V(byte[] data, string text, string detail, string key, bool[] flags) { }

		public virtual void gg(string key) { }

		public virtual void D(string name, string text, string detail, string key, string url, bool isDir) { }

		public virtual void DX(string name, string text, string detail, int index) { }

		public void gD(int code)
		{
			WE(code, null, null);
		}

		public virtual void WE(int code, string text, string detail) { }

		public virtual void P(string name, int code, string text) { }

		public void V(int code, long size, int offset, byte[] data)
		{
			A(code, null, null, size, offset, data, null);
		}

		public virtual void A(int code, string text, string detail, long size, int offset, byte[] data, bool[] flags) { }

		public virtual void B(string name, string text, string detail, long size, string url, string etag) { }
	}
}
