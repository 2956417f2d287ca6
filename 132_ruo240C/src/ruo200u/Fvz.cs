/*
 * Holds one broker configuration: a name, a broker address, a context and handler built from this
 * instance, and a broker client built on that handler. The constructor applies two settings read
 * through FbX for this name and WFH, one to Ftv.K and one to the static flag l. F builds a Fva
 * request, records the HTTP method and user agent of the current call when one exists, copies
 * proxy and protocol settings from the configuration into request.cry, and wraps the request in
 * Fiz. O releases the context and the finalizer calls it. Static lists hold registered types and
 * their entry arrays, shared by all instances.
 */
using System;
using System.Collections;

namespace ruo200u
{
	internal sealed class Fvz
	{
		/// <summary>
		/// Static fields are shared by every instance, so a constructor that sets l changes it for
		/// all of them.
		/// </summary>
		public static bool S = false;
		public static string K = "";
		public static string u = "";
		public static string csm = "";
		public static string csn = "";
		public static string Y = "";
		public static string E = "";
		public static string X = "";
		public static string R = "";
		public static string b = "";
		public static bool l = true;
		public static string i = ".NET";

		private string configName = null;
		private string brokerAddress = null;
		private Fnl handler = null;
		private FSp context = null;
		private static FCS registry = new FCS();
		private static FCY registeredTypes = new FCY();
		private static FCY typeEntries = new FCY();
		private static FCY pendingEntries = new FCY();

		private string serialNumber = "INVALID_UNDEFINED_SNO";
		private int reserved = 0;

		private Fng brokerClient = null;

		public Fvz(String name, String address)
		{
			configName = name;

			// A null name becomes "" before it is passed to FbX and stored in request.cry.Q.
			if (configName == null)
			{
				configName = "";
			}

			brokerAddress = address;

			FbX conf = new FbX(configName);

			context = new FSp(this);
			handler = new Fnl(context);

			// Create the broker client using the broker handler.
			brokerClient = new WFF(brokerAddress, handler);

			String managed_security_flag = Xz.vE(conf.S("use_managed_security_api"), WFH.S("use_managed_security_api"));

			// Each setting applies only when Xz.Ho rejects it. The managed-security value is
			// passed to Ftv.K negated, and l otherwise keeps its previous value.
			if (!Xz.Ho(managed_security_flag))
			{
				Ftv.K(!Xz.vW(managed_security_flag, false));
			}

			String parse_query_string_flag = Xz.vE(conf.S("parse_querystring_for_post_request"), WFH.S("parse_querystring_for_post_request"));

			if (!Xz.Ho(parse_query_string_flag))
			{
				l = Xz.vW(parse_query_string_flag, true);
			}
		}

		public Fng M()
		{
			return brokerClient;
		}

		public String L()
		{
			return configName;
		}

		public Fnl D()
		{
			return handler;
		}

		public FSp F()
		{
			return context;
		}

		public Fia F(FSR source, Fin input, Fin output, Qt query, int mode)
		{
			Fva request = null;

				request = new Fva(this, source, input, output, query, mode);

			FvH current = WFX.M();

			// Method and user-agent data are recorded only inside a current call with request
			// data, and never for mode 8.
			if (current != null && current.l() != null && mode != 8)
			{
				// Just get the method and user-agent for later validation of the http method and user-agent.
				ApplyRequestMeta(request);

				String method = current.l().F().ToLower();
				String methodOverride = current.l().p("X-HTTP-Method");
				
				// For a POST with an X-HTTP-Method header, the header wins; for example, POST with
				// "DELETE" records "delete" as data:httpmethod.
				if (FCQ.L(method, "post") && methodOverride != null)
				{
                    request.F().kn("data:httpmethod", methodOverride.ToLower());
				}
				else
				{
					request.F().kn("data:httpmethod", method.ToLower());
				}

				String agent = current.l().p("User-Agent");

				if (agent != null)
				{
					request.F().kn("data:useragent", agent.ToLower());
				}
			}

			request.cry.cjs = this.brokerAddress;

			// The configuration is read again on each call, and only keys that return a value
			// override fields of request.cry.
			FbX config = new FbX(configName);

			String proxyServer = config.S("proxy_server");

			if (proxyServer != null)
			{
				request.cry.l = proxyServer;
			}

			proxyServer = config.S("proxy_port");

			if (proxyServer != null)
			{
				request.cry.r = proxyServer;
			}

			proxyServer = config.S("proxy_user");

			if (proxyServer != null)
			{
				request.cry.t = proxyServer;
			}

			proxyServer = config.S("proxy_password");

			if (proxyServer != null)
			{
				request.cry.K = proxyServer;
			}

			proxyServer = config.S("proxy_ssl");

			if (proxyServer != null)
			{
				request.cry.o = proxyServer;
			}

            proxyServer = config.S("");

			if (proxyServer != null)
			{
				request.cry.g = proxyServer;
			}

			proxyServer = config.S("proxy_auto");

			if (proxyServer != null)
			{
				request.cry.f = proxyServer;
			}

			proxyServer = config.S("ssl_enabled_protocols");

			if (proxyServer != null)
			{
				request.cry.cjt = FRM.lJ(proxyServer);
			}
			
			request.cry.Q = configName;

			// serialNumber keeps its initial value, since nothing in this class reassigns it.
			request.cry.cjr = this.serialNumber;

			Fia fQueryResult = new Fiz(request);
			return fQueryResult;
		}

		private static void ApplyRequestMeta(Fva request)
		{
			FHH item = request.G();
			String link = FRM.i(item);

			FHH meta = request.MV("_meta");
			meta.kn("rss:link", FRM.p() + "?@html");

			request.cry.N = link;
		}

		public static void M(Fva request, IDictionary parameters)
		{
			FHH input = request.MV("_input");

			// _input is prepared with fz("*") before the parameters are added.
			input.fz("*");

			if (parameters != null)
			{
				System.Collections.IEnumerator keys = FgW.Y(parameters);

				while (keys.MoveNext())
				{
					String key = (String)keys.Current;

					Object value = FgW.W(parameters, key);

					// Names that FRM.lN does not know are passed through Xz.Hv before use.
					if (FRM.lN(key) == null) // not a built-in one
					{
						key = Xz.Hv(key);
					}

					// String values are added under the key, and each item of a list is added
					// under key + "#"; values of any other type are skipped.
					if (value is String)
					{
						input.kA(key, (String) value);
					}
					else if (value is IList) // an array or another collection type
					{
						IList values = (IList) value;

						foreach (Object item in values)
						{
							input.kA(key + "#", (String) item);
						}
					}
				}
			}

			request.TX();

			ApplyRequestMeta(request);
		}

		/// <summary>
		/// A second call finds context null and only clears the fields again.
		/// </summary>
		public void O()
		{
			if (context != null)
			{
				context.K();
			}

			context = null;
			handler = null;
		}

		/// <summary>
		/// Any exception from O during finalization is swallowed.
		/// </summary>
		~Fvz()
		{
			try
			{
				O();
			}
			catch
			{
				// Ignored
			}
		}

		/// <summary>
		/// This is an internal method; do not use.
		/// </summary>
		public static FCS N()
		{
			return registry;
		}

		public static int T(dg item)
		{
			int found = -1;

			// All registered entries are scanned, so the last one whose runtime type equals item's
			// wins; -1 means none matched.
			for (int index = 0; index < registeredTypes.M(); index++)
			{
				dg registered = (dg) registeredTypes.Y(index);

				if (item.GetType() == registered.GetType())
				{
					found = index;
				}
			}

			return found;
		}

		public static FnW[] W(int index)
		{
			FnW[] entries = null;

			// Index -1 gives null, and a null stored entry gives an empty array.
			if (index != -1)
			{
				entries = (FnW[]) typeEntries.Y(index);

				if (entries == null)
				{
					entries = new FnW[0];
				}
			}

			return entries;
		}

		public static void L(FnW entry, int index)
		{
			pendingEntries.u(index, entry);
		}
	}
}
