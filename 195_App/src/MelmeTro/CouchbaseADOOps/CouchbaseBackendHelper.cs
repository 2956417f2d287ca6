/*
 * Shared plumbing for Couchbase actions. Init stores the transform context. connect sends a REST
 * call to the management host, and connectQuery posts a form-encoded statement to the query or
 * analytics service; both build the URL from the UseSSL, port and Server settings. Both clear
 * lastException before sending and rethrow whatever it holds in their finally blocks: a
 * CNException passes through unchanged and anything else is wrapped. The static helpers cover
 * encoding, literal detection, list joining and column-name truncation.
 */
using System;
using System.Text;

namespace MelmeTro.CouchbaseADOOps
{
	/// <summary>
	/// Base class for actions such as CouchbaseConnectionCheck. Init must run before connect,
	/// connectQuery or validateRequirement, because each of them dereferences the stored context.
	/// </summary>
	internal class CouchbaseHelperFunctions
	{
		public static readonly String ColumnFlavorExpr      = "other:FlavorExpr";
		public static readonly String ColumnType     = "other:FlavorValue";

		public static readonly String ColumnField         = "other:Field";
		public static readonly String ColumnPathSpec         = "other:PathSpec";


		public static readonly String ColumnIsChildTable  = "@ischildtable";

		public static readonly String ColumnChildPath		  = "other:ChildPath";
		public static readonly String ColumnIsArray       = "other:IsArray";

		protected internal TransformContext g;

		/// <summary>
		/// Reset to null at the start of each connect or connectQuery call. Whatever is stored here
		/// by the time the request ends is rethrown from their finally blocks.
		/// </summary>
		protected internal Exception lastException;

		protected internal void Init(TransformContext cb)
		{
			this.g = cb;
		}

		private static readonly int pageSize = 2048;

		/// <summary>
		/// method selects the verb from get, post, put and delete. Any other value sends nothing,
		/// but the handler is still finished and the controller still closed.
		/// </summary>
		protected internal void connect(String method, String url, Collection<String> names, Collection<String> values, CouchbaseResponseCollector handler)
		{
			Boolean useSSL = StaticHelper.getBool(g.GetConfig("UseSSL"),false);
			bool isGet = StaticHelper.stringEquals(method, "get");
			int port = StaticHelper.getInt(g.GetConfig("WebConsolePort"), -1);

			// getInt returns -1 when WebConsolePort is missing or unparsable, so either case falls
			// back to the SSL-dependent default.
			if (port == -1)
			{
				port = useSSL ? 18091 : 8091;
			}

			StringBuilder contentSb = new StringBuilder();
			// A null names leaves the body empty. names and values are paired by index, so values
			// must hold at least as many entries as names; for names {a, b} the body becomes
			// a=<encoded first value>&b=<encoded second value>, with an ampersand only between
			// pairs.
			if (names != null)
			{
				for (int n = 0; n < names.size(); n++)
				{
					if (contentSb.Length > 0)
						contentSb.Append("&");
					contentSb.Append(names.get(n));
					contentSb.Append("=");
					contentSb.Append(StaticHelper.encode(values.get(n)));
				}
			}

			String proto = (useSSL) ? "https" : "http";
			String fullUrl = proto + "://" + g.GetConfig("server") + ":" + port + url;

			HttpConnection cb = new HttpConnection(g.getHost());

			if(!isGet)
				cb.SetContentType("application/x-www-form-urlencoded");
				
			cb.SetAddress(fullUrl);
			cb.SetHassleFree(false);
				

			//Set up API credentials
			String user = g.GetConfig("user");
			String path = g.GetConfig("CredentialsFile");
			// The credentials file is read only when no user setting is present. Its JSON is
			// walked from the root with JSONDocBuilder keeping the first record whose user and
			// pass are both non-empty, and the pair is applied only when both are set.
			if (StaticHelper.isNullOrEmpty(user) && !StaticHelper.isNullOrEmpty(path))
			{
				String credentials = StaticHelper.readAllText(path);
				JSONDocBuilder hc = new JSONDocBuilder();
				JSONTraverser hs = new JSONTraverser(g);
				
				hs.SetContentHandler(hc);
				hs.SetQuiet(true);
				hs.SetXPath("/");
				hs.SetJSONString(credentials);
				hs.Run();
				g.getItem().clear("*");
					
				if(!StaticHelper.isNullOrEmpty(hc.user) && !StaticHelper.isNullOrEmpty(hc.pass))
				{
					cb.setUsername(hc.user);
					cb.setPassword(hc.pass);
				}
			}

			int verbosity = StaticHelper.getInt(g.GetConfig("verbosity"),0);
			if (verbosity < 3)
			{
				cb.SetLogLimit(pageSize);
			}

			HttpServiceController cbosc = new HttpServiceController(cb);

			cbosc.SetResponseHandler(handler);
			cbosc.SetRequest(contentSb.ToString());
			// Cleared here so that an error left over from an earlier call is not rethrown by the
			// finally block.
			this.lastException = null;

			try
			{
				if(isGet)
					cbosc.Get();
				else if (StaticHelper.stringEquals(method, "post"))
					cbosc.Post();
				else if (StaticHelper.stringEquals(method, "put"))
					cbosc.Put();
				else if(StaticHelper.stringEquals(method, "delete"))
					cbosc.Delete();
			}
			finally
			{
				// Finish runs before Close on every path, including when the request throws. If
				// lastException is set, the exception thrown here replaces any exception already
				// leaving the try block.
				handler.Finish();
				cbosc.Close();
				if(this.lastException != null)
				{
					if(this.lastException is CNException)
						throw (CNException)this.lastException;
					throw new CNException ("Couchbase","Error when contacting server: " + StaticHelper.getExceptionMessage(this.lastException),this.lastException);
				}
			}
		}

		/// <summary>
		/// Only the n1ql and analytics services set a port setting, a default port and a service
		/// path. Any other CouchbaseService value leaves all three null.
		/// </summary>
		protected internal void connectQuery(String statement, ResponseConsumer consumer)
		{
			Boolean useSSL = StaticHelper.getBool(g.GetConfig("UseSSL"),false);
			String service = g.GetConfig("CouchbaseService");
			String port = null;
			String defaultPort = null;
			String servicePath = null;
			
			bool serverSupportsPretty = StaticHelper.getBool(g.GetConfig("ServerSupportsPretty"), true);

			if(StaticHelper.stringEquals(service,"n1ql"))
			{
				//N1QL
				port = g.GetConfig("N1QLPort");

				defaultPort = useSSL ? "18093" : "8093";

				servicePath = "/query/service";
			}
			else if (StaticHelper.stringEquals(service, "analytics"))
			{
				//ANALYTICS
				port = g.GetConfig("AnalyticsPort");

				defaultPort = useSSL ? "18095" : "8095";

				servicePath = "/analytics/service";
			}

			if (StaticHelper.isNullOrEmpty(port))
			{
				port = defaultPort;
			}

			// Every optional parameter ends with an ampersand, so the statement is always last.
			// With default settings and nothing optional configured, the body is
			// pretty=false&signature=false&metrics=false&statement=<encoded statement>.
			StringBuilder contentSb = new StringBuilder();

			// ServerSupportsPretty defaults to true, so pretty=false is left out only when that
			// setting is explicitly false.
			if(serverSupportsPretty)
				contentSb.Append("pretty=false&");
				
			contentSb.Append("signature=false&");
			contentSb.Append("metrics=false&");

			String path = g.GetConfig("CredentialsFile");
			if (!StaticHelper.isNullOrEmpty(path))
			{
				String password = StaticHelper.encode(CredentialsFile.Load(g, path, 2));

				contentSb.Append("creds=").Append(password).Append("&");
			}

			String queryExecutionTimeout = g.GetConfig("QueryExecutionTimeout");
			// A QueryExecutionTimeout of -1 sends no timeout parameter, the same as an empty one.
			if(!StaticHelper.isNullOrEmpty(queryExecutionTimeout) && !queryExecutionTimeout.Equals("-1"))
			{
				contentSb.Append("timeout=").Append(StaticHelper.encode(queryExecutionTimeout)).Append("&");
			}

			String transactionTimeout = g.GetConfig("TransactionTimeout");
			if(!StaticHelper.isNullOrEmpty(transactionTimeout))
			{
				contentSb.Append("txtimeout=").Append(StaticHelper.encode(transactionTimeout)).Append("&");
			}

			String transactionDurability = g.GetConfig("TransactionDurability");
			if(!StaticHelper.isNullOrEmpty(transactionDurability))
			{
				contentSb.Append("durability_level=").Append(StaticHelper.encode(transactionDurability)).Append("&");
			}

			String tId = g.GetConfig("transactionid");
			if(!StaticHelper.isNullOrEmpty(tId))
			{
				contentSb.Append("txid=").Append(StaticHelper.encode(tId)).Append("&");
			}


			String tSeq = g.GetConfig("transactionseq");
			if(!StaticHelper.isNullOrEmpty(tSeq))
			{
				contentSb.Append("").Append(StaticHelper.encode(tSeq)).Append("&");
			}

			String tImplicit = g.GetConfig("transactionimplicit");
			if(!StaticHelper.isNullOrEmpty(tImplicit))
			{
				contentSb.Append("tximplicit=").Append(StaticHelper.encode(tImplicit)).Append("&");
			}

			contentSb.Append("statement=").Append(StaticHelper.encode(statement));
			
			String proto = (useSSL) ? "https" : "http";
			String fullUrl = proto + "://" + g.GetConfig("server") + ":" + port + servicePath;

			HttpConnection connection = new HttpConnection(g.getHost());
			connection.SetContentType("application/x-www-form-urlencoded");
			connection.SetAddress(fullUrl);
			
			int verbosity = StaticHelper.getInt(g.GetConfig("verbosity"),0);
			if (verbosity < 3)
			{
				connection.SetLogLimit(CouchbaseHelperFunctions.pageSize);
			}

			connection.SetHassleFree(false);
				
			HttpServiceController sc = new HttpServiceController(connection);

			sc.SetResponseConsumer(consumer);
			sc.SetRequest(contentSb.ToString());
			this.lastException = null;

			try
			{
				// Queries are always posted. Unlike connect, nothing here calls Finish on the
				// consumer; only the controller is closed.
				sc.Post();
			}
			finally
			{
				sc.Close();
				if(this.lastException != null)
				{
					if(this.lastException is CNException)
						throw (CNException)this.lastException;
					throw new CNException("Couchbase","Error when contacting server: " + StaticHelper.getExceptionMessage(this.lastException),this.lastException);
				}
			}
		}

		/// <summary>
		/// Throws when the named setting is empty; for data "Bucket" and key "Server" the message
		/// reads "Bucket requires a Server".
		/// </summary>
		protected internal void validateRequirement(String data, String key)
		{
			if (StaticHelper.isNullOrEmpty(g.GetConfig(key)))
			{
				throw new CNException("Couchbase", data + " requires a " + key);
			}
		}

		public static String toJSONQuote(String strVal)
		{
			String result = StaticHelper.encode(strVal);
			return result;
		}

		public static string ToSQLSafeString(string str)
		{
			try
			{
				return StaticHelper.decode(str);
			}
			catch (CNException)
			{
				return str;
			}
		}

		public static void underscoreChompR<T>(Collection<T> vals)
		{
			if (vals.size() == 0)
				return;
			vals.RemoveAt(vals.size() - 1);
		}

		/// <summary>
		/// Joins the elements' string forms with delim between them: {a, 1, b} with "_" gives
		/// a_1_b, and an empty collection gives an empty string.
		/// </summary>
		public static String underscoreMerge(Collection<Object> vals, String delim)
		{
			StringBuilder sb = new StringBuilder();

			foreach (Object o in vals)
			{
				if (sb.Length > 0)
					sb.Append(delim);
				sb.Append(o);
			}

			String result = sb.ToString();
			return result;
		}

		/// <summary>
		/// True only for strings of length two or more that start and end with a double quote. A
		/// lone quote is therefore not a literal, while an empty quoted pair is.
		/// </summary>
		public static bool IsJSONLiteral(String str)
		{
			bool isLiteral = str.Length >= 2 && str[0] == '"' && str[str.Length - 1] == '"';
			return isLiteral;
		}

		/// <summary>
		/// isWasJSONLiteral is an optional one-element output slot that reports whether the input
		/// was quoted. Only quoted input goes through escape; other text is returned as it is.
		/// </summary>
		public static String ToSQLLiteral(String strVal, Boolean[] isWasJSONLiteral)
		{
			bool isJSONLiteral = IsJSONLiteral(strVal);
			if(isWasJSONLiteral != null)
			{
				isWasJSONLiteral[0] = isJSONLiteral;
			}

			String result;
			if (isJSONLiteral)
			{
				result = StaticHelper.escape(strVal,true);
			}
			else
			{
				result = strVal;
			}
			return result;
		}

		/// <summary>
		/// A maxColumnLength of zero or less disables truncation. A longer string keeps its head
		/// and ends with an underscore plus its original length: a 30-character source with limit
		/// 10 gets the suffix _30 and keeps 7 characters, giving exactly 10. The limit must be at
		/// least the suffix length, or Substring receives a negative length and throws.
		/// </summary>
		public static String TruncateHashIfExceeding(String src, int maxColumnLength)
		{
			String result;
			
			if (maxColumnLength <= 0)
				result = src;
			else if(src.Length <= maxColumnLength)
				result = src;
			else
			{
				String appender = String.Concat("_", src.Length);
					
				result = src.Substring(0, maxColumnLength - appender.Length) + appender;
			}
			return result;
		}

		/// <summary>
		/// Columns whose type is exactly integer, long or double are retyped as string; every other
		/// type is left unchanged.
		/// </summary>
		public static void AdjustContentIfNotText(String data, DatabaseStatement schema)
		{
			String type = schema.tryGetColumnType(data);
			if (type.Equals("integer") || 
				type.Equals("long") || 
				type.Equals("double"))
			{
				schema.setColumnType(data, "string");
			}
		}
	}

	/// <summary>
	/// Immutable record of a path, its service and whether it is a child table, all fixed by the
	/// constructor.
	/// </summary>
	internal class CouchbasePathData
	{
		public readonly String path;
		public readonly String service;
		public readonly Boolean isChild;
		public CouchbasePathData(String path, String service, Boolean isChild)
		{
			this.path = path;
			this.service = service;
			this.isChild = isChild;
		}
	}
}
