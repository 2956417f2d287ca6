/*
 * Script-visible items that subclass CyU each set Q to a fixed name ("_cookies", "_request",
 * "_response", "_session", "_profile", "_log", "_context", "_rsb") and override wi, wE, wA and wO
 * to derive a sub-item, read a value, list names and write a value. Names are often given as
 * "prefix:name" and split at the first colon. The cookie, request, response and session items hold
 * the result of CdE.I() and test it or its parts for null before use. CyN runs the children of an
 * rsb:else element, and Cya runs value, item, feed and static-function formatters, wrapping any
 * failure in a CRG that describes the call.
 */
namespace welleFen
{
	using System;

	/// <summary>
	/// Cookie item; wi returns a new instance on the same script context with N set to the
	/// requested name.
	/// </summary>
	internal sealed class Cyy : CyU
	{
		public string N = "*";
		private Cpw httpContext = null;
		private Cpl scriptContext = null;

		public Cyy(Cpl context)
		{
			Q = "_cookies";
			httpContext = CdE.I();
			scriptContext = context;
		}

		public override CyC wi(string name, bool flag)
		{
			Cyy item = new Cyy(scriptContext);
			item.N = name;
			return item;
		}

		/// <summary>
		/// Only an unprefixed name is looked up through m().J, so "sid" yields J's value while
		/// "a:sid" yields "". The result starts as "" and is replaced only by a non-null J value,
		/// so it is never null.
		/// </summary>
		public override string wE(string name, bool flag)
		{
			string prefix = "";
			string cookieName = name;
			string value = "";
			int colon = name.IndexOf(':');
			if (colon != -1)
			{
				prefix = Cma.C(name, 0, colon).ToLower();
				cookieName = Cma.o(name, colon + 1);
			}

			if (prefix.Length == 0 && httpContext != null && httpContext.m().J(cookieName) != null)
			{
				value = httpContext.m().J(cookieName);
			}

			return value;
		}

		public override Cid wA(string pattern, bool flag)
		{
			return new Cid();
		}

		public override void wO(string name, string value)
		{
		}
	}

	/// <summary>
	/// Request item; wi ignores its arguments and returns a fresh instance.
	/// </summary>
	internal sealed class Cyp : CyU
	{
		private Cpw httpContext = null;

		public Cyp()
		{
			this.httpContext = CdE.I();
			Q = "_request";
		}

		public override CyC wi(string name, bool flag)
		{
			return new Cyp();
		}

		/// <summary>
		/// The prefix is lowercased and chosen on: no prefix goes to R, or to the body when the
		/// whole name is "body" in any case; "qstring" or "querystring" goes to E, "form" to D and
		/// "server" to Q. For example, "Form:x" calls D("x"). Unknown prefixes, other auth or other
		/// names, and a null httpContext all return null.
		/// </summary>
		public override string wE(string name, bool flag)
		{
			string prefix = "";
			string attribute = name;
			string value = null;
			int colon = name.IndexOf(':');
			if (colon != -1)
			{
				prefix = Cma.C(name, 0, colon).ToLower();
				attribute = Cma.o(name, colon + 1);
			}

			if (this.httpContext != null)
			{
				CpC request = this.httpContext.m();
				if (prefix.Equals(""))
				{
					if (name.ToLower().Equals("body"))
					{
						try
						{
							return request.y();
						}
						catch (System.IO.IOException ex)
						{
							// An IOException from reading the body is rethrown as a script error
							// tagged "_request.body".
							throw new CRt("_request.body", "Could not read request body." + Cjq.e(ex));
						}
					}

					value = request.R(attribute);
				}
				else if (prefix.Equals("qstring") || prefix.Equals("querystring"))
				{
					value = request.E(attribute);
				}
				else if (prefix.Equals("form"))
				{
					value = request.D(attribute);
				}
				else if (prefix.Equals("server"))
				{
					value = request.Q(attribute);
				}
				else if (prefix.Equals("auth"))
				{
					if (attribute.ToLower().Equals("isauthenticated"))
					{
						// Turns the x() result into text.
						value = string.Concat(request.x());
					}
				}
				else if (prefix.Equals("other"))
				{
					if (attribute.ToLower().Equals("applicationpath"))
					{
						// A null application path comes back as "" rather than null.
						value = request.J() ?? "";
					}
				}
			}

			return value;
		}

		/// <summary>
		/// Lists query, form and server keys with their prefixes, then "body", keeping those that
		/// CEV.T matches against the pattern; "*" stands in for a null pattern. Auth and other
		/// names are never listed, and nothing is listed when httpContext is null.
		/// </summary>
		public override Cid wA(string pattern, bool flag)
		{
			if (pattern == null)
			{
				pattern = "*";
			}

			Cid names = new Cid();
			string[] otherNames = new string[] { "body" };
			if (this.httpContext != null)
			{
				foreach (string key in this.httpContext.m().i())
				{
					string name = "qstring:" + key;
					if (CEV.T(name, pattern))
					{
						names.Add(name);
					}
				}

				foreach (string key in this.httpContext.m().N())
				{
					string name = "form:" + key;
					if (CEV.T(name, pattern))
					{
						names.Add(name);
					}
				}

				foreach (string key in this.httpContext.m().t())
				{
					string name = "server:" + key;
					if (CEV.T(name, pattern))
					{
						names.Add(name);
					}
				}

				foreach (string name in otherNames)
				{
					if (CEV.T(name, pattern))
					{
						names.Add(name);
					}
				}
			}

			return names;
		}

		/// <summary>
		/// Any prefix is dropped, so "transfer" and "x:transfer" both reach m().t(value). Every
		/// other attribute throws, while a transfer with no httpContext does nothing.
		/// </summary>
		public override void wO(string name, string value)
		{
			string attribute = name;
			int colon = name.IndexOf(':');
			if (colon != -1)
			{
				attribute = Cma.o(name, colon + 1);
			}

			if (attribute.Equals("transfer"))
			{
				if (this.httpContext != null)
				{
					this.httpContext.m().t(value);
				}
			}
			else
			{
				throw new CRt("rsb:item", "You cannot set this attribute of the http request.");
			}
		}
	}

	/// <summary>
	/// Response item; wi returns a new instance with W set to the requested name.
	/// </summary>
	internal sealed class CyH : CyU
	{
		public string W = "*";
		private Cpl scriptContext = null;
		private Cpw httpContext = null;

		public CyH(Cpl context)
		{
			scriptContext = context;
			httpContext = CdE.I();
			Q = "_response";
		}

		public override CyC wi(string name, bool flag)
		{
			CyH item = new CyH(scriptContext);
			item.W = name;
			return item;
		}

		/// <summary>
		/// The prefix is dropped and matching is case-sensitive: only "redirect" and "buffer" give
		/// a value, and every other name gives null.
		/// </summary>
		public override string wE(string name, bool flag)
		{
			string attribute = name;
			string value = null;
			int colon = name.IndexOf(':');
			if (colon != -1)
			{
				attribute = Cma.o(name, colon + 1);
			}

			if (attribute.Equals("redirect"))
			{
				if (httpContext != null)
				{
					value = httpContext.q().Q();
				}
			}
			else if (attribute.Equals("buffer"))
			{
				if (httpContext != null)
				{
					value = string.Concat(httpContext.q().j());
				}
			}

			return value;
		}

		/// <summary>
		/// Pattern and flag are ignored, and the same four names come back every time.
		/// </summary>
		public override Cid wA(string pattern, bool flag)
		{
			Cid names = new Cid();
			string[] attributes = new string[] { "writefile", "header", "redirect", "statuscode" };
			foreach (string attribute in attributes)
			{
				names.Add(attribute);
			}

			return names;
		}

		/// <summary>
		/// The header test is separate from the chain below, so "header:X-Id" sets header X-Id, and
		/// "header:statuscode" also sets the status code. The chain compares only the part after
		/// the colon.
		/// </summary>
		public override void wO(string name, string value)
		{
			string prefix = "";
			string attribute = name;
			int colon = name.IndexOf(':');
			if (colon != -1)
			{
				prefix = Cma.C(name, 0, colon).ToLower();
				attribute = Cma.o(name, colon + 1);
			}

			if (prefix.Equals("header"))
			{
				if (httpContext != null)
				{
					httpContext.q().N(attribute, value);
				}
			}

			if (attribute.Equals("statuscode"))
			{
				if (httpContext != null)
				{
					// The value goes through CKd.e and is then cast to int.
					httpContext.q().N((int) CKd.e(value));
				}
			}
			else if (attribute.Equals("statusdescription"))
			{
				if (httpContext != null)
				{
					httpContext.q().f(value);
				}
			}
			else if (attribute.Equals("redirect"))
			{
				if (httpContext != null)
				{
					try
					{
						httpContext.q().T(value);
					}
					catch (System.IO.IOException ex)
					{
						throw new CRt("_response.redirect", "Could not redirect." + Cjq.e(ex));
					}
				}
			}
			else if (attribute.Equals("writefile"))
			{
				if (httpContext != null)
				{
					// The value is resolved through CUN.n against the script context before the
					// file is written to the response.
					string path = CUN.n(scriptContext, value);
					try
					{
						httpContext.q().K(path);
					}
					catch (System.IO.IOException ex)
					{
						throw new CRt("_response.writefile", "Could not write the file to response." + Cjq.e(ex));
					}
				}
			}
			else if (attribute.Equals("buffer"))
			{
				if (httpContext != null)
				{
					httpContext.q().C(CKd.K(value));
				}
			}
		}
	}

	/// <summary>
	/// Session item; F, set by wi, narrows the names that wA lists.
	/// </summary>
	internal sealed class Cyi : CyU
	{
		public string F = "*";
		private Cpw httpContext = null;

		public Cyi()
		{
			httpContext = CdE.I();
			Q = "_session";
		}

		public override CyC wi(string name, bool flag)
		{
			Cyi item = new Cyi();
			item.F = name;
			return item;
		}

		/// <summary>
		/// Names are lowercased on both read and write, so "UserId" and "userid" reach the same
		/// session entry. With no session present, wE throws.
		/// </summary>
		public override string wE(string name, bool flag)
		{
			if (httpContext == null || httpContext.C() == null)
			{
				throw new CRt("rsb:session", "An http session is not associated with the current request.");
			}

			return httpContext.C().N(name.ToLower());
		}

		/// <summary>
		/// When there is no session, the result is an empty list rather than an error. A name must
		/// match both the pattern and F.
		/// </summary>
		public override Cid wA(string pattern, bool flag)
		{
			if (pattern == null)
			{
				pattern = "*";
			}

			Cid names = new Cid();
			if (httpContext != null && httpContext.C() != null)
			{
				foreach (string name in httpContext.C().p())
				{
					if (CEV.T(name, pattern) && CEV.T(name, this.F))
					{
						names.Add(name);
					}
				}
			}

			return names;
		}

		public override void wO(string name, string value)
		{
			if (httpContext == null || httpContext.C() == null)
			{
				throw new CRt("rsb:session", "An http session is not associated with the current request.");
			}

			httpContext.C().M(name.ToLower(), value);
		}
	}

	/// <summary>
	/// Profile item; each read, write or listing builds an input item and calls
	/// scriptContext.g("rsbProfile", input, this, output, extra), passing this item. ww is the only
	/// code shown that fills profile.
	/// </summary>
	internal sealed class Cym : CyU, CFB
	{
		public string c = "*";
		private Cpl scriptContext = null;
		private Cmw profile = new Cmw();

		public Cym(Cpl context)
		{
			scriptContext = context;
			Q = X;
		}

		public override CyC wi(string name, bool flag)
		{
			Cym item = new Cym(scriptContext);
			item.c = name;
			return item;
		}

		/// <summary>
		/// Sends action "get", then reads name from profile, so the result reflects whatever ww
		/// last loaded.
		/// </summary>
		public override string wE(string name, bool flag)
		{
			CyC input = scriptContext.r();
			input.wO("action", "get");
			CyC output = scriptContext.r();
			CyC extra = scriptContext.r();
			scriptContext.g("rsbProfile", input, this, output, extra);
			return (string) profile.j(name);
		}

		/// <summary>
		/// A null value sends action "delete" with "profile:name" set to ""; any other value sends
		/// "update" with that value.
		/// </summary>
		public override void wO(string name, string value)
		{
			CyC input = scriptContext.r();
			if (value == null)
			{
				input.wO("action", "delete");
				input.wO("profile:" + name, "");
			}
			else
			{
				input.wO("action", "update");
				input.wO("profile:" + name, value);
			}

			CyC output = scriptContext.r();
			CyC extra = scriptContext.r();
			scriptContext.g("rsbProfile", input, this, output, extra);
		}

		/// <summary>
		/// When c is not "*", it replaces the pattern; for example, with c "a*" and pattern "b*",
		/// the pattern becomes "a*". Failures of the refresh are swallowed, so the list comes from
		/// whatever profile already holds. The list is sorted.
		/// </summary>
		public override Cid wA(string pattern, bool flag)
		{
			Cid names = new Cid();
			if (pattern == null)
			{
				pattern = "*";
			}

			if (!c.Equals("*"))
			{
				pattern = c;
			}

			try
			{
				CyC input = scriptContext.r();
				input.wO("action", "get");
				CyC output = scriptContext.r();
				CyC extra = scriptContext.r();
				scriptContext.g("rsbProfile", input, this, output, extra);
			}
			catch (System.Exception)
			{
			}

			Cis keys = profile.q();
			while (keys.Vk())
			{
				string name = (string) keys.pz();
				if (CEV.T(name, pattern) && CEV.T(name, c))
				{
					names.Add(name);
				}
			}

			names.Sort();
			return names;
		}

		/// <summary>
		/// Clears profile, then copies each "profile:*" attribute from output with its first eight
		/// characters removed, so "profile:email" becomes the key "email".
		/// </summary>
		public void ww(Cpl context, CyC output)
		{
			Cid attributes = output.P("profile:*");
			profile.Clear();
			for (int i = 0; i < attributes.b(); i++)
			{
				string attribute = (string) attributes.D(i);
				string value = output.M(attribute);
				attribute = Cma.o(attribute, "profile:".Length);
				profile.b(attribute, value);
			}
		}

		public static string X = "_profile";
	}

	/// <summary>
	/// Log item; f, U and w keep the last info, error and warning text, and wi returns this same
	/// instance, so every sub-item shares them.
	/// </summary>
	internal sealed class Cyq : CyU
	{
		internal CHF F = null;
		internal Cpl X = null;
		internal string f = "";
		internal string U = "";
		internal string w = "";

		public Cyq(Cpl context)
		{
			Q = k;
			X = context;
		}

		public override CyC wi(string name, bool flag)
		{
			return this;
		}

		/// <summary>
		/// Level names are matched case-insensitively; any other name returns null.
		/// </summary>
		public override string wE(string name, bool flag)
		{
			string level = name.ToLower();
			if (level.Equals("info"))
			{
				return f;
			}

			if (level.Equals("error"))
			{
				return U;
			}

			if (level.Equals("warning"))
			{
				return w;
			}

			return null;
		}

		/// <summary>
		/// F is taken from X.bmb on first use. While it stays null, writes are dropped and the
		/// stored texts do not change. Otherwise the text is stored and passed to F.r with X.N.g
		/// and the level name.
		/// </summary>
		public override void wO(string name, string value)
		{
			if (this.F == null)
			{
				this.F = X.bmb;
			}

			if (this.F != null)
			{
				string level = name.ToLower();
				if (level.Equals("info"))
				{
					f = value;
					this.F.r(X.N.g, "info", value);
				}
				else if (level.Equals("error"))
				{
					U = value;
					this.F.r(X.N.g, "error", value);
				}
				else if (level.Equals("warning"))
				{
					w = value;
					this.F.r(X.N.g, "warning", value);
				}
			}
		}

		public override Cid wA(string pattern, bool flag)
		{
			Cid names = new Cid();
			names.Add("error");
			names.Add("info");
			names.Add("warning");
			return names;
		}

		public static string k = "_log";
	}

	/// <summary>
	/// Context item; x, set by wi, narrows the names that wA lists.
	/// </summary>
	internal sealed class Cyj : CyU
	{
		public string x = "*";
		private Cpl scriptContext = null;

		public Cyj(Cpl context)
		{
			scriptContext = context;
			Q = "_context";
		}

		/// <summary>
		/// The name only has to contain "settings:" somewhere, but the setting is cut from position
		/// 9 of the name. "settings:OutputFormat" therefore becomes "outputformat" and sets
		/// scriptContext.N.j. Any other setting throws.
		/// </summary>
		public override void wO(string name, string value)
		{
			if (name.IndexOf("settings:") == -1)
			{
				throw new CRt("rsb:context", "You can only change the settings using the context object.");
			}

			string setting = Cma.o(name, "settings:".Length);
			setting = setting.ToLower();
			if (setting.Equals("outputformat"))
			{
				scriptContext.N.j = value;
			}
			else
			{
				throw new CRt("rsb:context", "Invalid setting " + name);
			}
		}

		public override CyC wi(string name, bool flag)
		{
			Cyj item = new Cyj(scriptContext);
			item.x = name;
			return item;
		}

		/// <summary>
		/// Serializes the item named by name as comma-separated pairs in sorted attribute order.
		/// Single values print as "a=v" and repeated values as "a#1=..., a#2=...". For example,
		/// x="1" with y holding p and q gives "x=1,y#1=p,y#2=q". Null values print as "", and an
		/// unknown item gives "".
		/// </summary>
		public override string wE(string name, bool flag)
		{
			if (name.Equals("_context"))
			{
				return "CONTEXT";
			}

			CyC item = scriptContext.b(name);
			string result = "";
			if (item != null)
			{
				Cid attributes = item.P("*");
				attributes.Sort();
				for (int i = 0; i < attributes.b(); i++)
				{
					if (i != 0)
					{
						result += ",";
					}

					string attribute = (string) attributes.n(i);
					int count = item.r(attribute);
					if (count <= 1)
					{
						string value = item.M(attribute);
						if (value == null)
						{
							value = "";
						}

						result = result + attribute + "=" + value;
					}
					else
					{
						for (int index = 1; index <= count; index++)
						{
							if (index != 1)
							{
								result += ",";
							}

							string value = item.u(attribute, index);
							if (value == null)
							{
								value = "";
							}

							result = result + attribute + "#" + index + "=" + value;
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Lists item names from scriptContext.y() that match both the pattern and x, sorted.
		/// </summary>
		public override Cid wA(string pattern, bool flag)
		{
			if (pattern == null)
			{
				pattern = "*";
			}

			Cid names = new Cid();
			Cis items = scriptContext.y().q();
			while (items.Vk())
			{
				string name = (string) items.pz();
				if (CEV.T(name, pattern) && CEV.T(name, x))
				{
					names.Add(name);
				}
			}

			names.Sort();
			return names;
		}
	}

	/// <summary>
	/// Script item; S is set by wi.
	/// </summary>
	internal sealed class CyE : CyU
	{
		public string S = "*";
		private Cpl scriptContext = null;

		public CyE(Cpl context)
		{
			scriptContext = context;
			Q = "_rsb";
		}

		public override CyC wi(string name, bool flag)
		{
			CyE item = new CyE(scriptContext);
			item.S = name;
			return item;
		}

		/// <summary>
		/// The cast of scriptContext.N.bfx.K() to CRN runs for every name. Template cache values
		/// come back only when scriptContext.c is a CRH; otherwise the result is null.
		/// </summary>
		public override string wE(string name, bool flag)
		{
			string value = null;
			CRN script = (CRN) scriptContext.N.bfx.K();
			if (name.Equals("script"))
			{
				string path = CUN.Aq(CUN.W(script.o()));
				value = path;
				if (CdE.I() != null)
				{
					string root = CUN.Aq(scriptContext.N.c);
					// If Aq yields the root "/site/" and the path "/site/a/b.rsb", the value
					// becomes "~/a/b.rsb". A path no longer than the root stays absolute.
					if (path.IndexOf(root) != -1 && root.Length < path.Length)
					{
						value = "~/" + Cma.o(path, root.Length);
					}
				}
			}
			else if (Cma.W(name, "templateCacheFile"))
			{
				object template = scriptContext.c;
				if (template is CRH)
				{
					CRp cache = ((CRH) template).M();
					value = cache.I();
				}
			}
			else if (Cma.W(name, "templateCacheKey"))
			{
				object template = scriptContext.c;
				if (template is CRH)
				{
					CRp cache = ((CRH) template).M();
					value = cache.o();
				}
			}

			return value;
		}

		public override void wO(string name, string value)
		{
			if (Cma.W(name, "templateCacheFile"))
			{
				object template = scriptContext.c;
				if (template is CRH)
				{
					CRp cache = ((CRH) template).M();
					// The literal text "NULL" clears the setting by passing null.
					if (value.Equals("NULL"))
					{
						cache.P(null);
					}
					else
					{
						cache.P(value);
					}
				}
			}
			else if (Cma.W(name, "templateCacheKey"))
			{
				object template = scriptContext.c;
				if (template is CRH)
				{
					CRp cache = ((CRH) template).M();
					if (value.Equals("NULL"))
					{
						cache.M(null);
					}
					else
					{
						cache.M(value);
					}
				}
			}
			else
			{
				// Only the two cache settings can be written; when the template is not a CRH,
				// writing them does nothing.
				throw new CRt("rsb", "The attribute " + name + " cannot be set.");
			}
		}

		/// <summary>
		/// The pattern is ignored; the same three names come back every time.
		/// </summary>
		public override Cid wA(string pattern, bool flag)
		{
			Cid names = new Cid();
			string[] attributes = new string[] { "script", "templateCacheFile", "templateCacheKey" };
			foreach (string attribute in attributes)
			{
				names.Add(attribute);
			}

			return names;
		}
	}

	/// <summary>
	/// Handler for rsb:else elements.
	/// </summary>
	internal sealed class CyN : CRC
	{
		private CjV element;

		/// <summary>
		/// Construction fails unless the Q of element.b() is a CpR, CHy, CRj or CHt, and it fails
		/// if the element carries any attributes.
		/// </summary>
		public CyN(CjV node)
		{
			element = node;
			CpK.r(element.b());
			bool allowed = element.b().Q is CpR || element.b().Q is CHy || element.b().Q is CRj || element.b().Q is CHt;
			if (!allowed)
			{
				throw new CRG("rsb:else", "rsb:else can not be used here.", element);
			}

			if (node.cgg != null && node.cgg.b() != 0)
			{
				throw new CRG("rsb:else", "rsb:else should not have any attributes.", element);
			}
		}

		/// <summary>
		/// Calls context.e and Qo with element.cgl, then runs pl on each child's handler in order,
		/// skipping children that have none.
		/// </summary>
		public void pl(Cpl context)
		{
			context.e();
			context.Qo(element.cgl);
			Cid children = element.s();
			Cis iterator = children.s();
			while (iterator.Vk())
			{
				CjV child = (CjV) iterator.pz();
				CRC handler = (CRC) child.Q;
				if (handler != null)
				{
					handler.pl(context);
				}
			}
		}
	}

	/// <summary>
	/// The static default formatters are shared by every instance and used whenever formatterName
	/// is null.
	/// </summary>
	internal sealed class Cya
	{
		private Cid parameters;
		private string[] parameterValues;
		private string formatterName;
		private CjV element;
		private string expression = "";
		private static Ks DefaultValueFormatter = new CFH();
		private static CFy DefaultFeedFormatter = new CFp();
		private static CFi DefaultItemFormatter = new CFm();

		public Cya(CjV node, string text)
		{
			element = node;
			expression = text;
		}

		public Cya(string name, Cid arguments, string text, CjV node)
		{
			if (name == null || name.Length == 0)
			{
				throw new CRG("rsb:format", "Malformed formatter, null formatter.", node);
			}

			element = node;
			this.formatterName = name;
			parameters = arguments;
			expression = text;
		}

		/// <summary>
		/// Parameter expressions are evaluated again on every call. With no parameters,
		/// parameterValues keeps its previous value, which is null at first.
		/// </summary>
		private void EvaluateParameters(Cpl context)
		{
			if (parameters != null)
			{
				parameterValues = new string[parameters.b()];
				for (int i = 0; i < parameters.b(); i++)
				{
					parameterValues[i] = ((CyB) parameters.D(i)).j(context);
				}
			}
		}

		/// <summary>
		/// kind 2 formats an attribute reference parsed by CUN.At, kind 3 formats the whole item,
		/// and kind 4 formats a feed; any other kind returns "".
		/// </summary>
		public string t(Cpl context, CyC item, bool flag, string name, int kind)
		{
			try
			{
				string result = "";
				this.EvaluateParameters(context);
				if (kind == 2)
				{
					CUB reference = CUN.At(name);
					if (reference == null)
					{
						throw new CRG("rsb:format", "Attempt to reference the value of an attribute using an invalid name " + name, element);
					}

					if (reference.v)
					{
						CFi formatter = this.formatterName == null ? DefaultItemFormatter : context.u(this.formatterName);
						CyC target;
						// The item itself is formatted only when flag is set and the reference
						// uses "*" for t and has no w other than "*"; otherwise the sub-item from
						// wi is formatted.
						if (!flag || (reference.w != null && !reference.w.Equals("*")) || !reference.t.Equals("*"))
						{
							target = item.wi(name, flag);
						}
						else
						{
							target = item;
						}

						result = formatter.wk(new CpG(target), parameterValues);
					}
					else
					{
						Ks formatter = this.formatterName == null ? DefaultValueFormatter : context.P(this.formatterName);
						string attribute = reference.w == null ? reference.t : (reference.w + ":" + reference.t);
						Cid values = item.wG(attribute, flag);
						string[] arguments;
						// A plain reference passes every value, or a single null when none exist.
						// An indexed reference counts from 1: with values a, b and c, Q 2 gives
						// "b", Q -1 gives the count "3", and Q 5 gives null.
						if (!reference.g)
						{
							if (values == null)
							{
								arguments = new string[] { null };
							}
							else
							{
								arguments = new string[values.b()];
								for (int i = 0; i < values.b(); i++)
								{
									arguments[i] = (string) values.D(i);
								}
							}
						}
						else if (values == null || values.b() < reference.Q)
						{
							arguments = new string[] { null };
						}
						else
						{
							arguments = new string[1];
							if (reference.Q == -1)
							{
								if (reference.u != null)
								{
									throw new CRG("rsb:format", "Invalid array suffix " + reference.u, element);
								}

								arguments[0] = string.Concat(values.b());
							}
							else
							{
								arguments[0] = (string) values.D(reference.Q - 1);
							}
						}

						result = formatter.UN(arguments, parameterValues);
					}
				}
				else if (kind == 3)
				{
					CFi formatter = this.formatterName == null ? DefaultItemFormatter : context.u(this.formatterName);
					result = formatter.wk(new CpG(item), parameterValues);
				}
				else if (kind == 4)
				{
					CFy formatter = this.formatterName == null ? DefaultFeedFormatter : context.I(this.formatterName);
					// The value of name is looked up in context.w as a list of feed items. The
					// first item goes to Uz with the parameters, the rest go to pi, and pk closes
					// the output; three items give Uz, pi, pi, pk.
					Cid feedItems = (Cid) context.w.j(item.M(name));
					if (feedItems == null || feedItems.b() == 0)
					{
						throw new CRG("rsb:format", "No feed url found in :" + name, element);
					}

					result = formatter.Uz(new CpG((CyC) feedItems.D(0)), parameterValues);
					for (int i = 1; i < feedItems.b(); i++)
					{
						result += formatter.pi(new CpG((CyC) feedItems.D(i)));
					}

					result += formatter.pk();
				}

				return result;
			}
			catch (System.Exception ex)
			{
				bool closed = false;
				string description = "[ " + name;
				if (this.formatterName == null)
				{
					description += " ]";
					closed = true;
				}
				else
				{
					description = description + " | " + this.formatterName;
				}

				string argumentList = "";
				if (parameters != null)
				{
					argumentList += "(";
					for (int i = 0; i < parameters.b(); i++)
					{
						if (i == 0)
						{
							argumentList += "\"";
						}
						else
						{
							argumentList += ", \"";
						}

						try
						{
							argumentList += ((CyB) parameters.D(i)).j(context);
						}
						catch (System.Exception)
						{
							argumentList = argumentList + " FAILED -> " + ((CyB) parameters.D(i)).ToString() + " <- FAILED ";
						}

						argumentList += "\"";
					}

					argumentList += ")";
				}

				description += argumentList;
				if (!closed)
				{
					description += " ]";
				}

				throw new CRG("rsb:format", "Formatter " + description + " failed in the evaluation of " + expression.Trim() + ". The error was:\n" + Cjq.e(ex), element);
			}
		}

		/// <summary>
		/// Runs the named value formatter on a single value. On failure, each parameter is listed
		/// on its own line.
		/// </summary>
		public string u(Cpl context, string value)
		{
			try
			{
				this.EvaluateParameters(context);
				Ks formatter = context.P(this.formatterName);
				string[] arguments = new string[] { value };
				return formatter.UN(arguments, parameterValues);
			}
			catch (System.Exception ex)
			{
				if (this.formatterName == null)
				{
					this.formatterName = "[] - ValueOf";
				}

				string argumentList = "";
				if (parameters != null)
				{
					for (int i = 0; i < parameters.b(); i++)
					{
						try
						{
							argumentList += "\n";
							argumentList += ((CyB) parameters.D(i)).j(context);
						}
						catch (System.Exception)
						{
							argumentList = argumentList + "Unable to evaluate: " + ((CyB) parameters.D(i)).ToString();
						}
					}
				}

				throw new CRG("rsb:format", "Formatter " + this.formatterName + " failed in the evaluation of " + expression.Trim() + ". The error was:\n" + Cjq.e(ex) + "\nValue: " + value + "\nParameters: " + argumentList, element);
			}
		}

		/// <summary>
		/// Calls the static method through context.C with the evaluated parameters and returns ""
		/// for a null result; otherwise it returns the result's ToString. A null className selects
		/// a fixed default class.
		/// </summary>
		public string j(Cpl context, string className, string methodName)
		{
			try
			{
				this.EvaluateParameters(context);
				if (className != null)
				{
					className = className + "." + className;
				}
				else
				{
					className = "MelmeTro.RsbOps.RSBFunctions";
				}

				object result = context.C(className, methodName, parameterValues);
				if (result == null)
				{
					return "";
				}

				return result.ToString();
			}
			catch (System.Exception ex)
			{
				string description = "[ " + className + "." + methodName;
				string argumentList = "";
				if (parameters != null)
				{
					argumentList += "(";
					for (int i = 0; i < parameters.b(); i++)
					{
						if (i == 0)
						{
							argumentList += "\"";
						}
						else
						{
							argumentList += ", \"";
						}

						try
						{
							argumentList += ((CyB) parameters.D(i)).j(context);
						}
						catch (System.Exception)
						{
							argumentList = argumentList + " FAILED -> " + ((CyB) parameters.D(i)).ToString() + " <- FAILED ";
						}

						argumentList += "\"";
					}

					argumentList += ")";
				}

				description += argumentList;
				description += " ]";
				throw new CRG("rsb:format", "Static function " + description + " failed in the evaluation of " + expression.Trim() + ". The error was:\n" + Cjq.e(ex), element);
			}
		}
	}
}
