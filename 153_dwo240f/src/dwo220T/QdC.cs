/*
 * Runs one HTTP request (GET, POST, PUT or DELETE) against a URL taken from the input, using a
 * bearer token. For GET, it streams the JSON response into a QE parser that turns it into rows.
 * Exec configures the request and the parser, registers this object as the parser's row callback
 * and as the client's callback, and then sends. Body chunks arrive in l(int, long, int, byte[]),
 * which feeds the parser, and ln runs for each parsed row. ln counts rows, turns error items into
 * exceptions and, on the final counted row, rewrites url for the next page and emits it as
 * rows@next.
 */
using System;

namespace dwo220T
{
	internal class QdC : MelmeTro.RSBOperation, QH, MelmeTro.RSBCallback, Pa, PW
	{
		/// <summary>
		/// Exec applies this to every request through request.a, and uses it as the body type
		/// through request.SO for POST and for non-patch PUT.
		/// </summary>
		public static readonly string u = "application/json";

		/// <summary>
		/// Body type used instead of u for PUT when the isjsonpatch input is true.
		/// </summary>
		public static readonly string dit = "application/json-patch+json";

		private int limit = -1;

		/// <summary>
		/// Rows seen by ln in this call; it is added to resultsSoFar to give the running total
		/// carried in rows@next.
		/// </summary>
		private int rowCount = 0;

		/// <summary>
		/// Rows returned by earlier pages, read from the resultsSoFar input on GET; it is 0 when
		/// that input is absent.
		/// </summary>
		private int resultsSoFar = 0;

		/// <summary>
		/// Request URL; ln rewrites its stream_position or offset parameter so that the emitted
		/// link points at the next page.
		/// </summary>
		private string url = "";

		private bool failed = false;

		/// <summary>
		/// Accumulates raw body chunks across calls to l(int, long, int, byte[]) before they are
		/// handed to the parser.
		/// </summary>
		private Su streamBuffer = new Su();

		private QE parser;

		private string errorMessage;

		private int errorCode;

		/// <summary>
		/// Parser failure caught inside the client callback, kept so Exec can rethrow it after the
		/// client has been closed.
		/// </summary>
		private MelmeTro.RSBException streamError;

		public void ln(MelmeTro.RSBContext context)
		{
			rowCount++;
			MelmeTro.RSBItem item = context.GetOutputItem();
			// An item typed error becomes an exception, except a 404 on a call without the
			// recurring input, which passes through like a normal row.
			if (!Wv.gm(item.GetAttr("type")) && Wv.wq(item.GetAttr("type"), "error") && (!Wv.wq(item.GetAttr("status"), "404") || Wv.gm(context.GetInput("recurring"))))
			{
				// Joins every context_info errors message with commas, e.g. entries "a" and "b"
				// give "a, b"; the top-level message is used only when no such entries exist.
				string text = "";
				if (!Wv.gm(context.GetOutputItem().GetAttr("context_info_errors_message", 0)))
				{
					for (int i = 0; !Wv.gm(context.GetOutputItem().GetAttr("context_info_errors_message", i)); i++)
					{
						text += context.GetOutputItem().GetAttr("context_info_errors_message", i);
						if (!Wv.gm(context.GetOutputItem().GetAttr("context_info_errors_message", i + 1)))
						{
							text += ", ";
						}
					}
				}
				else
				{
					text = context.GetOutputItem().GetAttr("message");
				}
				throw new MelmeTro.RSBException(context.GetOutputItem().GetAttr("status"), text);
			}
			if (failed)
			{
				string text = (!Wv.gm(context.GetOutputItem().GetAttr("message"))) ? context.GetOutputItem().GetAttr("message") : errorMessage;
				throw new MelmeTro.RSBException(string.Concat(errorCode), text);
			}
			// Paging is decided only when rowCount equals the count that parser.k().Pj() reports.
			if (parser.k().Pj() == rowCount)
			{
				string nextKey = "rows@next";
				// Stream-position paging takes precedence when chunk_size is present; offset
				// paging is used only otherwise, and only when total_count is present.
				if (!Wv.gm(item.GetAttr("chunk_size", 0)))
				{
					// Replaces the current stream_position value (the text PkH.x reads after the
					// '=') with next_stream_position, or appends the parameter when the URL has
					// none.
					if (url.Contains("stream_position="))
					{
						int index = url.IndexOf("stream_position=");
						index += "stream_position=".Length;
						string position = PkH.x(url, index);
						url = Wv.Is(url, string.Concat("stream_position=", position), "stream_position=" + item.GetAttr("next_stream_position", 0));
					}
					else
					{
						url = url + "&stream_position=" + item.GetAttr("next_stream_position", 0);
					}
					// A next link is emitted only when this page's count is no more than
					// chunk_size.
					if (parser.k().Pj() <= int.Parse(item.GetAttr("chunk_size", 0)))
					{
						// rows@next has the form "|url|total", e.g. "|...&stream_position=123|150"
						// for 50 rows after 100 earlier ones.
						context.SetOutput(nextKey, "|" + url + "|" + (rowCount + resultsSoFar));
					}
				}
				else if (!Wv.gm(item.GetAttr("total_count", 0)))
				{
					if (url.Contains("offset="))
					{
						int index = url.IndexOf("offset=");
						// 7 is the length of "offset=", so index points just past the '='.
						index += 7;
						int offset = int.Parse(PkH.x(url, index));
						// Advances an existing offset by at least 30: offset=60 with 25 rows
						// becomes offset=90, and with 50 rows it becomes offset=110.
						url = Wv.Is(url, string.Concat("offset=", offset), string.Concat("offset=", offset + System.Math.Max(rowCount, 30)));
					}
					else
					{
						// Without an offset parameter the running total is appended, e.g. 100
						// earlier rows plus 50 now give &offset=150.
						url = url + "&offset=" + (rowCount + resultsSoFar);
					}
					// No next link is set once the running total reaches total_count, e.g. 150 of
					// 150.
					if (rowCount + resultsSoFar < int.Parse(item.GetAttr("total_count", 0)))
					{
						context.SetOutput(nextKey, "|" + url + "|" + (rowCount + resultsSoFar));
					}
				}
			}
			// The row is pushed after any next link is set, so rows@next is attached to the row
			// that triggered paging.
			context.PushItem();
		}

		/// <summary>
		/// Validates the token, sets up the request headers and the parser for the chosen verb,
		/// sends, and then finishes parsing; an unknown requesttype leaves send false, so nothing
		/// is sent.
		/// </summary>
		public void Exec(MelmeTro.RSBContext context)
		{
			string accessToken = context.GetInput("accesstoken");
			if (Wv.gm(accessToken))
			{
				throw Qdx.F("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}
			string sharedLinkPassword = "";
			// Default JSON path of the repeated element; GET may override it with
			// repeatElementXpath.
			string repeatElement = "/json";
			bool isJsonPatch = false;
			bool send = false;
			PkQ elementMap = new PkQ();
			url = context.GetInput("url");
			string requestType = context.GetInput("requesttype");
			string table = context.GetInput("query:table");
			bool isMetadataInstances = Wv.wq(table, "filemetadatainstances");
			parser = new QE(context);
			// The filemetadatainstances table gets its own parser settings and skips the
			// caller-supplied element mappings.
			if (isMetadataInstances)
			{
				parser.dR(false);
				parser.dl(1);
				parser.dX(false);
			}
			parser.lP(true);
			parser.lo(QE.ahl);
			Qx request = new Qx(context.GetInputItem());
			request.a(u);
			request.z("Bearer " + context.GetInput("accesstoken"));
			string asUserId = context.GetInput("AsUserId");
			if (!Wv.gm(asUserId))
			{
				request.r("As-User", asUserId);
			}
			request.Du(url);
			// These four paging fields are mapped for every request so that ln can read them from
			// each item.
			elementMap.U("/json/next_stream_position", "next_stream_position");
			elementMap.U("/json/chunk_size", "chunk_size");
			elementMap.U("/json/total_count", "total_count");
			elementMap.U("/json/offset", "offset");
			if (!Wv.gm(context.GetInput("sharedlinkpassword")))
			{
				sharedLinkPassword = context.GetInput("sharedlinkpassword");
			}
			// A shared link is sent in the BoxApi header, with the password appended only when one
			// was given.
			if (!Wv.gm(context.GetInput("sharedlink")))
			{
				request.r("BoxApi", "shared_link=" + context.GetInput("sharedlink") + (Wv.gm(sharedLinkPassword) ? "" : ("&shared_link_password=" + sharedLinkPassword)));
			}
			else if (Wv.wq("shareditems", table))
			{
				Qdx.s(table);
			}
			if (!Wv.gm(context.GetInput("isjsonpatch")))
			{
				isJsonPatch = Wv.wv(context.GetInput("isjsonpatch"), true);
			}
			string postData = null;
			if (requestType.Equals("GET"))
			{
				// int.Parse throws on a non-numeric limit or resultsSoFar before any request is
				// made.
				if (!Wv.gm(context.GetInput("limit")))
				{
					limit = int.Parse(context.GetInput("limit"));
				}
				if (!Wv.gm(context.GetInput("resultsSoFar")))
				{
					resultsSoFar = int.Parse(context.GetInput("resultsSoFar"));
				}
				PkQ aggregates = new PkQ();
				for (int i = 0; i < context.GetInputCount("aggregatexpaths"); i++)
				{
					// XPaths and names are paired by index and lowercased.
					aggregates.U(context.GetInput("aggregatexpaths", i).ToLower(), context.GetInput("aggregatenames", i).ToLower());
				}
				if (!isMetadataInstances)
				{
					for (int i = 0; i < context.GetInputCount("elementmap:path"); i++)
					{
						elementMap.U(context.GetInput("elementmap:path", i).ToLower(), context.GetInput("elementmap:name", i).ToLower());
					}
				}
				if (!Wv.gm(context.GetInput("subRepeatElement")))
				{
					parser.lj(context.GetInput("subRepeatElement"));
				}
				if (!Wv.gm(context.GetInput("repeatElementXpath")))
				{
					repeatElement = context.GetInput("repeatElementXpath");
				}
				// Registers this object so that parsed rows reach ln.
				parser.lZ(this);
				if (isMetadataInstances)
				{
					parser.dl(1);
					parser.dR(false);
					parser.dX(false);
				}
				else
				{
					parser.lh(false);
					parser.dS("json");
					parser.dd(aggregates);
				}
				parser.lP(true);
				send = true;
			}
			else if (requestType.Equals("POST"))
			{
				request.SO(u);
				postData = context.GetInput("postdata");
				send = true;
			}
			else if (requestType.Equals("PUT"))
			{
				if (isJsonPatch)
				{
					request.SO(dit);
				}
				else
				{
					request.SO(u);
				}
				postData = context.GetInput("postdata");
				request.Du(url);
				send = true;
			}
			else if (requestType.Equals("DELETE"))
			{
				send = true;
			}
			Pf client = new Pf(request);
			client.Q(this);
			if (postData != null)
			{
				client.s(postData);
			}
			if (send)
			{
				// The parser is given the element map before sending, because body chunks start
				// arriving during client.H.
				parser.H(elementMap, repeatElement, true);
				try
				{
					client.H(requestType);
				}
				catch (MelmeTro.RSBException ex)
				{
					// A 404 and two specific 400 messages are reported as gPP "Key not found!";
					// any other request error is rethrown unchanged.
					if (Wv.wq(ex.GetCode(), "404") || Wv.wq("[400] Bad Request. 'file_version' is required. ", Wv.Tu(ex)) || Wv.wl("[400] Invalid metadata scope. ", Wv.Tu(ex)))
					{
						throw new gPP("Key not found!");
					}
					throw ex;
				}
				finally
				{
					// client.N runs on every path, including after the exception mapping above.
					client.N();
				}
				// Parse errors captured in l(int, long, int, byte[]) surface here, after the
				// request completes, and they skip the final parser.C.
				if (streamError != null)
				{
					throw streamError;
				}
				parser.C();
			}
		}

		/// <summary>
		/// This and the callback members below have empty bodies, so those notifications are
		/// ignored.
		/// </summary>
		public void lS(gCx<MelmeTro.RSBItem> items)
		{
		}

		public void FireItem(MelmeTro.RSBItem item)
		{
		}

		public void g(int code, string text)
		{
		}

		public void q(string name, int code, string text)
		{
		}

		public void h(int code, string text)
		{
		}

		public void h(int code)
		{
		}

		public void m(int code, string text)
		{
		}

		public void i(string name, string value)
		{
		}

		public void P(int code, string name, string value)
		{
		}

		public void f(string name, bool[] flags)
		{
		}

		public void d(string name, string value, string first, string second, string third, bool flag)
		{
		}

		public void l(byte[] bytes, string name, string value, string other, bool[] flags)
		{
		}

		public void m(string text)
		{
		}

		public void i(int code)
		{
		}

		public void E(string name, int code, string text)
		{
		}

		/// <summary>
		/// Only kind 1 is handled: each chunk is appended to streamBuffer, and the buffer's content
		/// is passed to parser.lq.
		/// </summary>
		public void l(int kind, long position, int length, byte[] data)
		{
			if (kind == 1)
			{
				try
				{
					streamBuffer.p(data);
					parser.lq(streamBuffer.U());
				}
				catch (MelmeTro.RSBException ex)
				{
					streamError = ex;
				}
			}
		}

		public string Info()
		{
			string result = null;
			return result;
		}

		public QdC()
		{
		}
	}
}
