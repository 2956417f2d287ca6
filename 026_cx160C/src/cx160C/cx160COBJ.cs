/*
 * Maps SQL-style table operations onto REST requests. The static QMF table binds nine operation
 * names to handler classes, and each handler's lo method is the entry point that receives the call
 * context. The QMC-derived handlers first call c to load connection and query settings into the
 * shared C collection. They then add url, requesttype and postdata keys and pass C on with a QMY
 * instance. QME builds select URLs and OData query options itself, while QMH, QML and QMj fill
 * defaults through QMC.N before handing off to their base classes; QMa, QMu and QMS plug a
 * criteria check into the function evaluator that rejects LIKE conditions.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Xml.XPath;
namespace cx160C
{
	/// <summary>
	/// Connection test: T passes this object as the receiver to context.Kf, so each item reaches
	/// ld, which appends it to C. T and X then inspect what C collected.
	/// </summary>
	class QMQ : QKb, PW, iE
	{
		/// <summary>
		/// r runs before T, and the test reads only what ld adds to C during the Kf call inside T.
		/// </summary>
		public new void lo(Qrr context)
		{
			r(context);
			T(context);
		}

		public void T(Qrr context)
		{
			context.Kf(new QgH(), h, this);
			// A C with no entries after the Kf pass is reported as an unrecognized response.
			if (C.u() == 0)
			{
				throw QgL.r("Test Connection", "Unrecognized response from the server.");
			}
			X(context);
		}

		public void X(Qrr context)
		{
			// The inner check does not depend on j, so it runs once per matching child. An entry
			// whose wildcard child count is zero passes without being checked.
			for (int i = 0; i < C.u(); i++)
			{
				QrF entry = (QrF)C.D(i);
				Qjo children = entry.j(context.oU("prefix") + ":*");
				for (int j = 0; j < children.u(); j++)
				{
					if (!children.Contains(context.oU("prefix") + ":href"))
					{
						throw QgL.r("Test Connection", "The server did not return any tables.");
					}
				}
			}
		}

		public string AC()
		{
			Qud info = new Qud();
			info.mE("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");
			info.mE("<input name='*'               desc='All inputs are available.' />");
			info.mE("<output name='success'        desc='Whether the test was successful or not.' />");
			info.mE("</rsb:info>");
			return info.ToString();
		}

		public new void ld(QLj item)
		{
			// The cast throws InvalidCastException if the callback is given an item that is not a
			// QLu.
			QrF entry = ((QLu)item).N();
			C.Add(entry);
		}
	}

	/// <summary>
	/// Static helper with a private constructor, so it is never instantiated. q copies connection
	/// settings from source into target under new key names, falling back to literal defaults for
	/// several of them.
	/// </summary>
	internal class QMT
	{
		private QMT()
		{
		}

		public static void q(Qrr context, QLj source, QLj target)
		{
			// Runs before the per-key copies, so every explicit assignment below is written after
			// it.
			Qbb.DF(target, source);
			if (!Qbb.Pt(source.md("Version")))
			{
				target.AA("Version", source.md("Version"));
			}
			if (!Qbb.Pt(source.md("AuthScheme")))
			{
				string authScheme = source.md("");
				authScheme = authScheme.ToUpper();
				if (authScheme.Equals("KERBEROSDELEGATION"))
				{
					authScheme = "PROPRIETARY";
				}
				target.AA("", authScheme);
			}
			if (!Qbb.Pt(source.md("OAuthAccessToken")))
			{
				target.AA("AccessToken", source.md("OAuthAccessToken"));
			}
			// Callback precedence follows the Qbb.Pt checks: target's own OAuthCallbackURL first,
			// then the source's, then a local address on port 33333.
			if (!Qbb.Pt(target.md("OAuthCallbackURL")))
			{
				target.AA("callback_url", target.md("OAuthCallbackURL"));
			}
			else if (!Qbb.Pt(source.md("OAuthCallbackURL")))
			{
				target.AA("callback_url", source.md("OAuthCallbackURL"));
			}
			else
			{
				target.AA("callback_url", "http://localhost:" + 33333);
			}
			if (!Qbb.Pt(source.md("OAuthClientId")))
			{
				target.AA("client_id", source.md("OAuthClientId"));
			}
			if (!Qbb.Pt(source.md("OAuthClientSecret")))
			{
				target.AA("client_secret", source.md("OAuthClientSecret"));
			}
			// The token URL, authorization URL, Url and version keys always receive a value: the
			// source's when its Qbb.Pt check fails, otherwise the literal default.
			if (!Qbb.Pt(source.md("OAuthAccessTokenURL")))
			{
				target.AA("access_token_url", source.md("OAuthAccessTokenURL"));
			}
			else
			{
				target.AA("access_token_url", "https://login.microsoftonline.com/common/oauth2/token");
			}
			if (!Qbb.Pt(source.md("OAuthAuthorizationURL")))
			{
				target.AA("authorize_url", source.md("OAuthAuthorizationURL"));
			}
			else
			{
				target.AA("authorize_url", "https://login.microsoftonline.com/common/oauth2/authorize");
			}
			if (!Qbb.Pt(source.md("Url")))
			{
				target.AA("Url", source.md("Url"));
			}
			else
			{
				target.AA("Url", "https://graph.microsoft.com/beta/");
			}
			if (!Qbb.Pt(source.md("OAuthVersion")))
			{
				target.AA("version", source.md("OAuthVersion"));
			}
			else
			{
				target.AA("version", "2.0");
			}
		}
	}

	/// <summary>
	/// Shared base for the request-building handlers. c must run first, because q, X and r read the
	/// T, R and C fields it sets. N is a static defaulting step used by handlers that do not derive
	/// from this class.
	/// </summary>
	internal class QMC
	{
		/// <summary>
		/// Writes each default only when the Qbb.Pt check on the existing value succeeds, so
		/// settings already present keep their values.
		/// </summary>
		protected internal static void N(Qrr context, QLj settings)
		{
			if (Qbb.Pt(settings.md("url")))
			{
				settings.AA("url", "https://graph.microsoft.com/beta/");
			}
			if (Qbb.Pt(settings.md("odataversion")))
			{
				settings.AA("odataversion", "4.0");
			}
			if (Qbb.Pt(settings.md("version")))
			{
				settings.AA("version", "2.0");
			}
			if (Qbb.Pt(settings.md("OAuthAuthorizationUrl")))
			{
				settings.AA("OAuthAuthorizationUrl", "https://login.microsoftonline.com/common/oauth2/authorize");
			}
			if (Qbb.Pt(settings.md("OAuthAccessTokenUrl")))
			{
				settings.AA("OAuthAccessTokenUrl", "https://login.microsoftonline.com/common/oauth2/token");
			}
			if (Qbb.Pt(settings.md("format")))
			{
				settings.AA("format", "JSON");
			}
		}

		/// <summary>
		/// C holds the outgoing request settings and is reused across calls on the same instance. R
		/// and D hold the _connection and _query objects, and T is the context from the latest c
		/// call.
		/// </summary>
		protected internal QLj C = null;
		protected internal QLj R = null;
		protected internal QLj D = null;
		protected internal Qrr T = null;

		protected internal void c(Qrr context)
		{
			T = context;
			QCZ languageService = (QCZ)context.mC("language.service");
			R = languageService.ot("_connection");
			D = languageService.ot("_query");
			// C is created only once per instance, so keys written by an earlier call stay in it.
			if (C == null)
			{
				C = context.om();
			}
			// Inputs are merged into C before the connection mapping, so QMT.q's assignments are
			// written last.
			Qbb.GV(context.oA(), C, false);
			QMT.q(context, R, C);
		}

		/// <summary>
		/// Writes the table name and flags into C itself before asking the context for column rows.
		/// These keys remain in C and travel with any later request sent with C, such as the insert
		/// and update requests.
		/// </summary>
		protected internal QLj[] q(string table)
		{
			C.AA("query:table", table);
			C.AA("sysresults", "TRUE");
			C.AA("connectionobject", R.md("connectionobject"));
			return T.bG(new Pg(), C);
		}

		/// <summary>
		/// Each column's input value is looked up by its column name. Read-only columns, and
		/// columns whose value passes the Qbb.Pt check, are left out of the body.
		/// </summary>
		protected internal string X(string table)
		{
			QLj[] columns = q(table);
			Qvg json = new Qvg();
			json.X(false);
			for (int i = 0; i < columns.Length; i++)
			{
				string value = T.oU(columns[i].md("columnname"));
				bool skip = Qbb.p(columns[i].md("isreadonly"), false) || Qbb.Pt(value);
				if (skip)
				{
					continue;
				}
				// The JSON path starts as the column name and is replaced by other:xpath when that
				// key passes the check. The input value was already read under the plain column
				// name.
				string path = columns[i].md("columnname");
				string dataType = columns[i].md("datatype");
				// When the Qbb.Pt check on other:aggregate fails, dataType becomes aggregate. p
				// then maps it to QvW.b, and q passes the value through unchanged.
				skip = Qbb.Pt(columns[i].md("other:aggregate"));
				if (!skip)
				{
					dataType = "aggregate";
				}
				skip = Qbb.Pt(columns[i].md("other:xpath"));
				if (!skip)
				{
					path = columns[i].md("other:xpath");
				}
				int typeCode = p(dataType);
				value = q(value, dataType);
				// For the files table, the parent reference path is never written into the body.
				skip = Qbb.u(table, "files") && Qbb.u(path, "/parentreference/id");
				if (skip)
				{
					continue;
				}
				// Lower-casing happens only when Qbb.u accepts both the path against Name and the
				// table against Files. In that case path Name becomes name, giving /json/name.
				skip = !Qbb.u(path, "Name") || !Qbb.u(table, "Files");
				if (!skip)
				{
					path = path.ToLower();
				}
				json.X("/json/" + path, value, typeCode, false);
			}
			return json.ToString();
		}

		/// <summary>
		/// Builds the conversation body by string concatenation. Topic is required and always
		/// written. A threads/posts block is added only when content or participants pass the
		/// check, and every value goes through EscapeJsonString.
		/// </summary>
		protected internal string r()
		{
			Qud body = new Qud();
			string content = T.oU("content");
			string participants = T.oU("newparticipants");
			string topic = T.oU("topic");
			if (Qbb.Pt(topic))
			{
				throw QMK.O("500", "Column {0} is required", "Topic");
			}
			body.mE("{\n\"topic\": \"" + EscapeJsonString(topic) + "\"");
			if (!Qbb.Pt(content) || !Qbb.Pt(participants))
			{
				body.mE(",\n\"threads\": [{\n \"posts\": [{");
				if (!Qbb.Pt(content))
				{
					// The trailing comma is appended only when participants follow, so body and
					// newParticipants stay separated inside the same post object.
					body.mE("\n \"body\": {\n  \"content\": \"" + EscapeJsonString(content) + "\"\n  }" +
						(Qbb.Pt(participants) ? "" : ","));
				}
				if (!Qbb.Pt(participants))
				{
					body.mE("\n \"newParticipants\": [");
					// Participants are split on ';' into entries, and each entry is split on ','
					// into name and address. Input A,a;B,b writes two emailAddress objects joined
					// by a comma. An entry whose split yields fewer than two parts makes parts[1]
					// throw IndexOutOfRangeException.
					string[] entries = Qbb.Dq(participants, ";");
					for (int i = 0; i < entries.Length; i++)
					{
						if (i > 0)
						{
							body.mE(",");
						}
						string[] parts = Qbb.Dq(entries[i], ",");
						body.mE("{\n  \"emailAddress\": {\n\t\"name\": \"" + EscapeJsonString(parts[0]) + "\", \n\t " +
							"\"address\": \"" + EscapeJsonString(parts[1]) + "\"\n\t}\n  }");
					}
					body.mE("]");
				}
				body.mE("\n  }]\n }]");
			}
			body.mE("\n}");
			return body.ToString();
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped, because the reverse order would
		/// double the backslashes just inserted. For example, a"b\c becomes a\"b\\c. Null is
		/// returned as is.
		/// </summary>
		private static string EscapeJsonString(string s)
		{
			if (s == null)
			{
				return s;
			}
			return s.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		/// <summary>
		/// Only boolean values are rewritten, to the literals true or false from Qbb.p with false
		/// as its fallback argument. Aggregate and all other types pass through. A null dataType
		/// throws NullReferenceException at the first Equals.
		/// </summary>
		protected internal string q(string value, string dataType)
		{
			if (dataType.Equals("aggregate"))
			{
				return value;
			}
			if (dataType.Equals("boolean"))
			{
				value = (Qbb.p(value, false) ? "true" : "false");
			}
			return value;
		}

		/// <summary>
		/// Aggregate maps to QvW.b, boolean to QvW.C and the four numeric names to QvW.K. Every
		/// other type maps to QvW.n, including datetime and date, whose branch assigns the same
		/// value as the default.
		/// </summary>
		protected internal int p(string dataType)
		{
			int typeCode = QvW.n;
			if (dataType.Equals("aggregate"))
			{
				typeCode = QvW.b;
			}
			else if (dataType.Equals("boolean"))
			{
				typeCode = QvW.C;
			}
			else if (dataType.Equals("decimal") || dataType.Equals("double") || dataType.Equals("integer") || dataType.Equals("long"))
			{
				typeCode = QvW.K;
			}
			else if (dataType.Equals("datetime") || dataType.Equals("date"))
			{
				typeCode = QvW.n;
			}
			return typeCode;
		}
	}

	/// <summary>
	/// Delete handler: builds the item URL from Url, the table and the id input, then sends it with
	/// requesttype DELETE through the context stored by c.
	/// </summary>
	class QMn : QMC, PW
	{
		public void lo(Qrr context)
		{
			c(context);
			QCZ languageService = (QCZ)context.mC("language.service");
			QLj query = languageService.ot("_query");
			string table = query.md("table");
			QLj inputs = context.oA();
			string id = inputs.md("id");
			string resource = "";
			string baseUrl = C.md("Url");
			// The default form is base + me/ + table + / + id, so table events with id 7 gives
			// base + me/events/7. Files swap the table for drive/items, and conversations use
			// groups/{groupid}/conversations/{id}, with groupid read from the context.
			string url = baseUrl + "me/" + table + '/' + id;
			if (Qbb.u(table, "files"))
			{
				resource = "drive/items";
				url = baseUrl + "me/" + resource + '/' + id;
			}
			else if (Qbb.u(table, "conversations"))
			{
				string groupId = context.oU("groupid");
				url = baseUrl + "groups/" + groupId + '/' + table + '/' + id;
			}
			C.AA("url", url);
			C.AA("requesttype", "DELETE");
			T.bS(new QMY(), C);
		}

		public string AC()
		{
			Qud info = new Qud();
			info.mE("<rsb:info                     desc='Executes a request against Hubspot.'>");
			info.mE("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			info.mE("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			info.mE("</rsb:info>");
			return info.ToString();
		}
	}

	/// <summary>
	/// Dispatches on operationName to exactly one handler, which is given the shared C. The first
	/// match wins, and an unmatched name sends nothing.
	/// </summary>
	internal class QMr : QMC, PW
	{
		public void lo(Qrr context)
		{
			c(context);
			string operation = context.oU("operationName");
			if (Qbb.u(operation, "sendmail"))
			{
				context.bS(new QMv(), C);
				return;
			}
			if (Qbb.u(operation, "forwardmail"))
			{
				context.bS(new QMP(), C);
				return;
			}
			if (Qbb.u(operation, "movemail"))
			{
				context.bS(new QMg(), C);
				return;
			}
			if (Qbb.u(operation, "refreshtoken"))
			{
				context.bS(new QMM(), C);
				return;
			}
			if (Qbb.u(operation, "GetOAuthAccessToken"))
			{
				context.bS(new QMW(), C);
			}
			else if (Qbb.u(operation, "GetOAuthAuthorizationURL"))
			{
				context.bS(new QMi(), C);
			}
		}

		public string AC()
		{
			string result = "";
			return result;
		}
	}

	/// <summary>
	/// Search handler: fills defaults into h, loads the _query object into V and clears p before
	/// running the inherited W step.
	/// </summary>
	internal class QMH : QKW, PW
	{
		public new void lo(Qrr context)
		{
			r(context);
			QMC.N(context, h);
			QCZ languageService = (QCZ)context.mC("language.service");
			V = languageService.ot("_query");
			// This name is one of the two that QMS.Evaluate checks for.
			V.md("OFFICE365_SET_APPEND_IS_TRUE_TO_LIKE");
			p = false;
			string filter = V.md("ODataFilter");
			// filter.Contains throws NullReferenceException if ODataFilter comes back null.
			// OFFICE365_SELECT is requested only when the filter text contains no startswith.
			if (!filter.Contains("startswith"))
			{
				V.md("OFFICE365_SELECT");
			}
			W(context);
		}

		protected internal QLj V = null;
	}

	internal class QML : QKg, PW
	{
		/// <summary>
		/// Clearing p goes through a QKb cast because, in this class, the name p also refers to the
		/// method called next with the context.
		/// </summary>
		public new void lo(Qrr context)
		{
			r(context);
			QMC.N(context, h);
			((QKb)this).p = false;
			p(context);
		}

		public new string AC()
		{
			Qud info = new Qud();
			info.mE("<rsb:info                     desc='Returns the columns for a specified table.'>");
			info.mE("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
			info.mE("<input name='*'               desc='Various connection string properties, which may change.' />");
			info.mE("<output name='EntityName'                 desc='The underlying entity name.' />");
			info.mE("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
			info.mE("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
			info.mE("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
			info.mE("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
			info.mE("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
			info.mE("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
			info.mE("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
			info.mE("<output name='Description'                desc='The description of the column.' />");
			info.mE("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
			info.mE("</rsb:info>");
			return info.ToString();
		}
	}

	class QMo : QMC, PW
	{
		public void lo(Qrr context)
		{
			c(context);
			string baseUrl = C.md("Url");
			QCZ languageService = (QCZ)context.mC("language.service");
			QLj query = languageService.ot("_query");
			string table = query.md("table");
			string url = baseUrl;
			if (Qbb.u(table, "files"))
			{
				string parentId = context.oU("parentreference_id");
				if (Qbb.Pt(parentId))
				{
					throw QMK.O("500", "Column {0} is required", "ParentReference_Id");
				}
				string name = context.oU("Name");
				url = baseUrl + "me/drive/items/" + parentId + "/children/" + name + "/content";
				C.AA("requesttype", "PUT");
				C.AA("postdata", context.oU("Content"));
			}
			else
			{
				if (Qbb.u(table, "conversations"))
				{
					string groupId = context.oU("groupid");
					if (Qbb.Pt(groupId))
					{
						throw QMK.O("500", "Column {0} is required", "GroupID");
					}
					string prefix = url;
					url = prefix + "groups/" + groupId + '/' + table;
					C.AA("postdata", r());
				}
				else
				{
					url = url + "me/" + table;
					C.AA("postdata", X(table));
				}
				C.AA("requesttype", "POST");
			}
			C.AA("url", url);
			T.bS(new QMY(), C);
		}

		public string AC()
		{
			Qud info = new Qud();
			info.mE("<rsb:info                     desc='Executes a request against Hubspot.'>");
			info.mE("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			info.mE("<output name='id'             desc='Id of the returned entity.' />");
			info.mE("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			info.mE("</rsb:info>");
			return info.ToString();
		}
	}

	/// <summary>
	/// Entity listing: sets m before applying the defaults to h and calling the inherited g step.
	/// </summary>
	internal class QMj : QKv, PW
	{
		public new void lo(Qrr context)
		{
			r(context);
			m = true;
			QMC.N(context, h);
			g(context);
		}

		public new string AC()
		{
			Qud info = new Qud();
			info.mE("<rsb:info               desc='Lists the entities in OData.'>");
			info.mE("<input name='*'         desc='There may be several inputs.' />");
			info.mE("<output name='name'     desc='The name of the item.' />");
			info.mE("<output name='href'     desc='The URL to the item.' />");
			info.mE("<output name='kind'     desc='The kind of item.' />");
			info.mE("</rsb:info>");
			return info.ToString();
		}
	}

	/// <summary>
	/// Function evaluator that forwards both the name list and each call to a private QMS instance,
	/// which is created along with each QMu.
	/// </summary>
	internal class QMu : gF
	{
		public override Qji<string> Aw()
		{
			return functions.Aw();
		}

		public override string Cm(string name, WM call)
		{
			string result = functions.Cm(name, call);
			return result;
		}

		private QMS functions = new QMS();
	}

	/// <summary>
	/// Select handler. For messages, files, conversations and events it builds and sends a GET
	/// request itself; every other table goes to the inherited W step.
	/// </summary>
	internal class QME : QKW, PW
	{
		/// <summary>
		/// Per-thread list of query options. lo replaces it on every call and BuildQueryString
		/// reads it, so both must run on the same thread. A thread that never ran lo sees null
		/// here.
		/// </summary>
		[ThreadStatic]
		internal static Qji<UJ> f;

		/// <summary>
		/// Joins the options as name=value pairs separated by '&amp;', prefixed by '?' only when at
		/// least one exists. Entries $top and $skip with stored values 10 and 5 give
		/// ?$top=10&amp;$skip=5, while an empty list gives an empty string.
		/// </summary>
		private static string BuildQueryString()
		{
			Qud queryString = new Qud();
			int count = f.W();
			if (count > 0)
			{
				queryString.mE('?');
			}
			for (int i = 0; i < count; i++)
			{
				queryString.mE(f.Y(i).x + "=" + f.Y(i).p);
				if (i != count - 1)
				{
					queryString.mE('&');
				}
			}
			return queryString.ToString();
		}

		public new void lo(Qrr context)
		{
			r(context);
			r(context);
			QMC.N(context, h);
			QCZ languageService = (QCZ)context.mC("language.service");
			QLj query = languageService.ot("_query");
			string table = query.md("table");
			Qud url = new Qud();
			f = new Qji<UJ>();
			// -1 marks limit and offset as not given, and limit is passed on as -1 when absent.
			int limit = -1;
			int offset = -1;
			string resultsSoFar = "0";
			string select = "";
			string filter = "";
			string orderBy = "";
			string path = "";
			string suffix = "";
			string userId = "";
			string resourceId = "";
			bool isRestTable = false;
			if (Qbb.u(table, "messages") || Qbb.u(table, "files") || Qbb.u(table, "conversations") || Qbb.u(table, "events"))
			{
				isRestTable = true;
			}
			if (isRestTable)
			{
				if (Qbb.u(table, "files"))
				{
					if (!Qbb.Pt(Q.oU("userid")))
					{
						userId = Q.oU("userid");
						path = "users/" + userId + "/drive/root/children";
					}
					else if (!Qbb.Pt(Q.oU("id")))
					{
						resourceId = Q.oU("id");
						path = "me/drive/items/";
					}
					else
					{
						path = "me/drive/root/children";
					}
				}
				else if (!Qbb.Pt(Q.oU("userid")))
				{
					userId = Q.oU("userid");
					path = "users/" + userId + '/' + table;
				}
				else if (!Qbb.Pt(Q.oU("groupid")))
				{
					resourceId = Q.oU("groupid");
					path = "groups/";
					suffix = "/" + table;
					if (!Qbb.Pt(Q.oU("id")))
					{
						suffix += '/' + Q.oU("id");
					}
				}
				else if (!Qbb.Pt(Q.oU("parentfolderid")))
				{
					resourceId = Q.oU("parentfolderid");
					path = "me/mailfolders/";
					suffix = '/' + table;
				}
				else
				{
					if (!Qbb.Pt(Q.oU("id")))
					{
						resourceId = '/' + Q.oU("id");
					}
					path = "me/" + table;
					if (Qbb.u(table, "conversations"))
					{
						throw QMK.O("500", "Column {0} is required", "GroupId");
					}
				}
				url.mE(h.md("url") + path + resourceId + suffix);
				cbn = url.ToString();
			}
			// A rows@next value replaces the built URL with its first '|' part and sets
			// resultsSoFar from the second. No options are added in this case, so the query string
			// stays empty. A value without '|' makes nextPage[1] throw.
			if (!Qbb.Pt(Q.oU("rows@next")))
			{
				string[] nextPage = Qbb.Dq(Q.oU("rows@next"), "|");
				resultsSoFar = nextPage[1];
				url = new Qud();
				url.mE(nextPage[0]);
			}
			else if (isRestTable)
			{
				if (!Qbb.Pt(query.md("Limit")))
				{
					// int.Parse throws FormatException on non-numeric Limit or Offset text.
					limit = int.Parse(query.md("Limit"));
				}
				if (!Qbb.Pt(query.md("Offset")))
				{
					offset = int.Parse(query.md("Offset"));
				}
				select = query.md("ODataSelect");
				query.md("OFFICE365_SET_APPEND_IS_TRUE_TO_LIKE");
				filter = query.md("ODataFilter");
				orderBy = query.md("ODataOrderBy");
				if (limit != -1)
				{
					f.Add(new UJ("$top", Qbb.Pm(limit.ToString())));
				}
				if (offset != -1)
				{
					f.Add(new UJ("$skip", Qbb.Pm(offset.ToString())));
				}
				if (!Qbb.Pt(select))
				{
					f.Add(new UJ("$select", Qbb.Pm(select)));
				}
				if (!Qbb.Pt(filter))
				{
					// Messages, conversations, any endswith filter, and contains on files request
					// OFFICE365_SELECT instead of sending $filter. That is the name QMS.Evaluate
					// uses to walk the criteria and reject LIKE conditions.
					if (Qbb.u(table, "messages") || Qbb.u(table, "conversations") || filter.Contains("endswith"))
					{
						query.md("OFFICE365_SELECT");
					}
					else if (Qbb.u(table, "files") && filter.Contains("contains"))
					{
						query.md("OFFICE365_SELECT");
					}
					else
					{
						f.Add(new UJ("$filter", Qbb.Pm(filter)));
					}
				}
				if (!Qbb.Pt(orderBy))
				{
					f.Add(new UJ("$orderby", Qbb.Pm(orderBy)));
				}
			}
			if (isRestTable)
			{
				// Writes the same three keys QMC.q writes, then lists every column that has
				// other:aggregate as an aggregatexpaths# and aggregatenames# pair in h.
				h.AA("query:table", table);
				h.AA("sysresults", "TRUE");
				h.AA("connectionobject", e.md("connectionobject"));
				QLj[] columns = Q.bG(new Pg(), h);
				for (int i = 0; i < columns.Length; i++)
				{
					string aggregate = columns[i].md("other:aggregate");
					if (!Qbb.Pt(aggregate))
					{
						h.AA("aggregatexpaths#", aggregate);
						h.AA("aggregatenames#", columns[i].md("columnname"));
					}
				}
				h.AA("queryById", resourceId);
				// Only options added to f earlier in this same call end up in the query string.
				url.mE(BuildQueryString());
				h.AA("url", url.ToString());
				h.AA("resultsSoFar", resultsSoFar);
				h.AA("limit", limit.ToString());
				h.AA("requesttype", "GET");
				Q.bS(new QMY(), h);
			}
			else
			{
				W(context);
			}
		}

		/// <summary>
		/// Name/value pair for one query option: x is the option name and p its value after Qbb.Pm.
		/// </summary>
		public sealed class UJ
		{
			public string x;

			public string p;

			public UJ(string name, string value)
			{
				x = name;
				p = value;
			}
		}
	}

	/// <summary>
	/// Test handler: after c loads settings, it overrides url and requesttype with a fixed contacts
	/// GET. It runs the request through context.bG rather than bS.
	/// </summary>
	class QMd : QMC, PW
	{
		public void lo(Qrr context)
		{
			c(context);
			C.AA("requesttype", "GET");
			C.AA("url", "https://graph.microsoft.com/beta/contacts");
			context.bG(new QMY(), C);
		}

		public string AC()
		{
			Qud info = new Qud();
			info.mE("<rsb:info                     desc='Executes a request against Office365.'>");
			info.mE("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			info.mE("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			info.mE("</rsb:info>");
			return info.ToString();
		}
	}

	/// <summary>
	/// Update handler: sends PATCH to the item URL. Conversations need both id and groupid and use
	/// the r body; files use drive/items with the X body; other tables use me/{table}/{id} with the
	/// X body.
	/// </summary>
	class QMb : QMC, PW
	{
		public void lo(Qrr context)
		{
			c(context);
			QCZ languageService = (QCZ)context.mC("language.service");
			QLj query = languageService.ot("_query");
			string table = query.md("table");
			QLj inputs = context.oA();
			string id = inputs.md("id");
			string resource = "";
			string requestType = "PATCH";
			string baseUrl = C.md("Url");
			string url = baseUrl + "me/" + table + '/' + id;
			if (Qbb.u(table, "conversations"))
			{
				string groupId = context.oU("groupid");
				if (Qbb.Pt(id) || Qbb.Pt(groupId))
				{
					throw QMK.O("500", "Not enough parameters in the condition");
				}
				url = baseUrl + "groups/" + groupId + '/' + table + '/' + id;
				C.AA("postdata", r());
			}
			else if (Qbb.u(table, "files"))
			{
				resource = "drive/items";
				url = baseUrl + "me/" + resource + '/' + id;
				C.AA("postdata", X(table));
			}
			else
			{
				C.AA("postdata", X(table));
			}
			C.AA("url", url);
			C.AA("requesttype", requestType);
			T.bS(new QMY(), C);
		}

		public string AC()
		{
			Qud info = new Qud();
			info.mE("<rsb:info                     desc='Executes a request against Hubspot.'>");
			info.mE("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			info.mE("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			info.mE("</rsb:info>");
			return info.ToString();
		}
	}

	internal class QMS : QMx
	{
		public override Qji<string> Aw()
		{
			Qji<string> names = base.Aw();
			return names;
		}

		/// <summary>
		/// Evaluate returns an empty string on both of its paths, so the result always comes from
		/// base.Cm. Evaluate matters only for its effects on cbw and the LIKE check.
		/// </summary>
		public override string Cm(string name, WM call)
		{
			string value = Evaluate(name, call);
			if (value == null || value.Length <= 0)
			{
				value = base.Cm(name, call);
			}
			string result = value;
			return result;
		}

		private string Evaluate(string name, WM call)
		{
			// Takes the first non-null statement from W, v, T and p, in that order. If all four
			// are null, an OFFICE365_SELECT call fails with NullReferenceException in
			// CheckCriteria.
			Mn statement = call.A.W();
			if (statement == null)
			{
				statement = call.A.v();
				if (statement == null)
				{
					statement = call.A.T();
					if (statement == null)
					{
						statement = call.A.p();
					}
				}
			}
			// This name only clears cbw, and the method then returns an empty string.
			if (Quj.i(name, "OFFICE365_SET_APPEND_IS_TRUE_TO_LIKE"))
			{
				cbw = false;
			}
			if (Quj.i(name, "OFFICE365_SELECT"))
			{
				return CheckCriteria(statement, call);
			}
			return "";
		}

		private string CheckCriteria(Mn statement, WM call)
		{
			if (statement.baf != null)
			{
				W(statement.baf, call.F);
			}
			return "";
		}

		/// <summary>
		/// Walks the criteria tree depth-first: Mb nodes recurse into J and then A. Every other
		/// node is cast to Ma, so a different Md subtype throws InvalidCastException. The first
		/// condition whose operator upper-cases to LIKE stops the walk with an error.
		/// </summary>
		public void W(Md criteria, Qji<WZ> parameters)
		{
			if (criteria is Mb)
			{
				Mb group = (Mb)criteria;
				W(group.J, parameters);
				W(group.A, parameters);
			}
			else
			{
				Ma condition = (Ma)criteria;
				string op = condition.f;
				if (op.ToUpper().Equals("LIKE"))
				{
					throw QMK.O("500", "Operator {0} not supported", "'startswith', 'contains', or 'endswith'");
				}
			}
		}
	}

	/// <summary>
	/// Factory registered in QMF's static constructor; each AJ call returns a new QMu.
	/// </summary>
	internal sealed class QMa : KE
	{
		public override gF AJ()
		{
			gF result = new QMu();
			return result;
		}
	}

	/// <summary>
	/// Static configuration shared across the application domain. The type constructor runs once
	/// before first use: it registers the evaluator factory through Kb.q, adds two gx entries, and
	/// maps nine operation names to handlers (select QME, insert QMo, delete QMn, update QMb, test
	/// QMd, execute operation QMr, search QMH, columns QML, list entities QMj).
	/// </summary>
	internal class QMF
	{
		public static bool c;

		public static bool I;

		public static string[] q;

		public static string[] K;

		public static QjF<string, System.Type> T;

		public static QjF<string, System.Type> cbx;

		public static gx g;

		static QMF()
		{
			c = false;
			I = true;
			q = null;
			K = new string[0];
			T = new QjF<string, System.Type>();
			cbx = null;
			g = new gx();
			Kb.q(new QMa());
			g.a("UseOAuth=*");
			g.a("UseOAuthForSchemaQuery=true");
			T.s("MELMETRO.OFFICE365ADOOPS.SELECT", typeof(QME));
			T.s("MELMETRO.OFFICE365ADOOPS.INSERT", typeof(QMo));
			T.s("MELMETRO.OFFICE365ADOOPS.DELETE", typeof(QMn));
			T.s("MELMETRO.OFFICE365ADOOPS.UPDATE", typeof(QMb));
			T.s("MELMETRO.OFFICE365ADOOPS.TESTCONNECTION", typeof(QMd));
			T.s("MELMETRO.OFFICE365ADOOPS.EXECUTEOPERATION", typeof(QMr));
			T.s("MELMETRO.OFFICE365ADOOPS.EXECUTESEARCH", typeof(QMH));
			T.s("MELMETRO.OFFICE365ADOOPS.GETCOLUMNS", typeof(QML));
			T.s("MELMETRO.OFFICE365ADOOPS.LISTENTITIES", typeof(QMj));
		}
	}
}
