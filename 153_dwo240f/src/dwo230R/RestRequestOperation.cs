/*
 * Runs a generic Box REST call for table queries and changes and turns JSON replies into rows with
 * paging hints. Exec requires an access token, configures the parser and the authenticated request
 * for GET, POST, PUT or DELETE, hands itself to the client, sends the call and routes failures
 * through HandleError. Response bytes reach the parser through the O handler. jt handles each
 * parsed row: it raises Box error rows as exceptions and, on a page's last row, writes a rows@next
 * value with the next page's URL and the running row count.
 */
using MelmeTro;
using System;
using System.Web;
using System.Net.Security;

namespace dwo230R
{
	internal class RestRequestOperation : MelmeTro.RSBOperation, Qx, MelmeTro.RSBCallback, Ns, NR
	{
		private Gj parser;
		private string errorMessage;
		private int errorCode;
		public static readonly string JsonContentType = "application/json";

		public static readonly string JsonPatchContentType = "application/json-patch+json";
		/// <summary>
		/// resultsSoFar holds the number of rows from earlier pages, read from input on GET, and is
		/// added to rowCount in every paging value.
		/// </summary>
		private int limit = -1;

		/// <summary>
		/// rowCount counts the rows jt has seen in this call and is compared with parser.Q().hK()
		/// to find the page's last row.
		/// </summary>
		private int rowCount = 0;

		private int resultsSoFar = 0;

		/// <summary>
		/// url starts as the url input and is rewritten in jt to point at the next page.
		/// </summary>
		private string url = "";

		/// <summary>
		/// streamError holds an exception caught in the O handler, so Exec can raise it after the
		/// call finishes.
		/// </summary>
		private MelmeTro.RSBException streamError;
		private bool hasError = false;
		private yI buffer = new yI();

		public void jt(MelmeTro.RSBContext context)
		{
			rowCount++;

			MelmeTro.RSBItem item = context.GetOutputItem();
			// A row passes unless its type is error, and a 404 error row also passes when the
			// recurring input is set.
			bool noError = KK.aG(item.GetAttr("type"));

			if (!noError)
			{
				noError = !KK.Rd(item.GetAttr("type"), "error") || (KK.Rd(item.GetAttr("status"), "404") && !KK.aG(context.GetInput("recurring")));

				if ((!noError))
				{
					string message = "";
					// Indexed context_info_errors_message values are joined with ", " up to the
					// first blank index, so values A and B give "A, B". Without any, the top-level
					// message is used.
					if (!KK.aG(context.GetOutputItem().GetAttr("context_info_errors_message", 0)))
					{
						for (int i = 0; !KK.aG(context.GetOutputItem().GetAttr("context_info_errors_message", i)); i++)
						{
							message = message + context.GetOutputItem().GetAttr("context_info_errors_message", i);
							if ((!KK.aG(context.GetOutputItem().GetAttr("context_info_errors_message", i + 1))))
							{
								message = message + ", ";
							}
						}
					}

					else
					{
						message = context.GetOutputItem().GetAttr("message");

					}
					throw new MelmeTro.RSBException(context.GetOutputItem().GetAttr("status"), message);
				}
			}

			if (hasError)
			{
				
				string text = ((!(KK.aG(context.GetOutputItem().GetAttr("message")))) ? context.GetOutputItem().GetAttr("message") : errorMessage);
				throw new MelmeTro.RSBException(errorCode.ToString(), text);
			}

			// Paging is worked out only on the last row of a page. Stream position is tried first,
			// then total_count with offset, then next_marker.
			if (((parser.Q().hK()) == rowCount))
			{
				string nextKey = "rows@next";
				string nextMarker = item.GetAttr("next_marker");

				if (!KK.aG(item.GetAttr("chunk_size", 0)))
				{
					if (this.url.Contains("stream_position="))
					{
						// The old value after stream_position= is replaced with
						// next_stream_position. A URL without one gets &stream_position= appended,
						// which assumes the URL already has a query string.
						int start = (this.url.IndexOf("stream_position=") + "stream_position=".Length);
						string position = jNR.C(this.url, start);
						this.url = KK.Bo(this.url, "stream_position=" + position, "stream_position=" + item.GetAttr("next_stream_position", 0));
					}
					else
					{
						this.url = this.url + "&stream_position=" + item.GetAttr("next_stream_position", 0);
					}
					// rows@next is set only while the page's row count is at most chunk_size, and
					// int.Parse throws on a non-numeric chunk_size.
					if (((parser.Q().hK()) <= (int.Parse(item.GetAttr("chunk_size", 0)))))
					{
						// The value has the form |next url|rows so far, so 100 earlier rows plus
						// 30 on this page end in |130.
						context.SetOutput(nextKey, ("|" + this.url + "|" + (rowCount + resultsSoFar)));
					}
				}
				else if (!KK.aG(item.GetAttr("total_count", 0)))
				{
					if (this.url.Contains("offset="))
					{
						// 7 is the length of offset=. The offset advances by at least 30: offset=0
						// with 12 rows becomes offset=30, and with 50 rows it becomes offset=50.
						int start = (this.url.IndexOf("offset=") + 7);
						int offset = int.Parse(jNR.C(this.url, start));
						this.url = KK.Bo(this.url, "offset=" + offset, "offset=" + (offset + Math.Max(rowCount, 30)));
					}
					else
					{
						// Without an offset in the URL, the new one is the cumulative count, so
						// 100 earlier rows plus 30 give &offset=130.
						this.url = this.url + "&offset=" + (rowCount + resultsSoFar);
					}

					// Another page is offered only while the cumulative count is below
					// total_count.
					if ((rowCount + resultsSoFar) < int.Parse(item.GetAttr("total_count", 0)))
					{
						context.SetOutput(nextKey, ("|" + this.url + "|" + (rowCount + resultsSoFar)));
					}
				}
				else if (!KK.aG(nextMarker))
				{
					if (this.url.Contains("&marker="))
					{
						// 8 is the length of &marker=. The old marker is swapped for next_marker
						// or one is appended, and rows@next is always written while a marker
						// exists.
						string marker = jNR.C(this.url, this.url.IndexOf("&marker=") + 8);
						this.url = KK.Bo(url, "&marker=" + marker, "&marker=" + nextMarker);
					}
					else
					{
						this.url = this.url + "&marker=" + nextMarker;
					}
					context.SetOutput(nextKey, ("|" + this.url + "|" + (rowCount + resultsSoFar)));
				}
			}
			context.PushItem();
		}//end JT
		public void Exec(MelmeTro.RSBContext context)
		{
			string accessToken = context.GetInput("accesstoken");
			if (KK.aG(accessToken))
			{
				throw jRI.T("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", new object[0]);
			}
			string sharedLinkPassword = "";
			string repeatElement = "/json";
			bool isJsonPatch = false;
			bool sendRequest = false;
			jNy elementMap = new jNy();
			this.url = context.GetInput("url");
			string requestType = context.GetInput("requesttype");
			string table = context.GetInput("query:table");
			// The filemetadatainstances table gets its own parser settings, both here and again on
			// GET, and never receives the caller's elementmap entries.
			bool isMetadataInstances = KK.Rd(table, "filemetadatainstances");
			parser = new Gj(context);

			if (isMetadataInstances)
			{
				parser.Ut(false);
				parser.UR(1);
				parser.Uo(false);
			}
			parser.E(true);
			parser.I(Gj.L);
			jO request = new jO(context.GetInputItem(), Wa.Qb(context));
			request.L(JsonContentType);
			request.X("Bearer " + context.GetInput("accesstoken"));
			string asUserId = context.GetInput("AsUserId");

			if (!KK.aG(asUserId))
			{
				request.C("As-User", asUserId);
			}
			request.FW(this.url);
			// These five paging fields are always mapped, so jt can read them from each row.
			elementMap.W("/json/next_stream_position", "next_stream_position");
			elementMap.W("/json/chunk_size", "chunk_size");
			elementMap.W("/json/total_count", "total_count");
			elementMap.W("/json/offset", "offset");
			elementMap.W("/json/next_marker", "next_marker");
			if (!KK.aG(context.GetInput("sharedlinkpassword")))
			{
				sharedLinkPassword = context.GetInput("sharedlinkpassword");
			}
			// A shared link, with its optional password, travels in the BoxApi header as
			// shared_link=...&shared_link_password=.... For the shareditems table without a link,
			// jRI.S(table) is called instead.
			if (!KK.aG(context.GetInput("sharedlink")))
			{
				request.C("BoxApi", "shared_link=" + context.GetInput("sharedlink") + (KK.aG(sharedLinkPassword) ? "" : "&shared_link_password=" + sharedLinkPassword));
			}
			else if (KK.Rd("shareditems", table))
			{
				jRI.S(table);
			}
			// isjsonpatch matters only for PUT, where it selects the json-patch content type.
			if (!KK.aG(context.GetInput("isjsonpatch")))
			{
				isJsonPatch = KK.Rk(context.GetInput("isjsonpatch"), true);
			}
			string postData = null;
			// The request type is compared case-sensitively. A null requesttype throws here, and
			// an unlisted one leaves sendRequest false, so nothing is sent or parsed.
			if (requestType.Equals("GET"))
			{

				// int.Parse throws on a non-numeric limit or resultsSoFar.
				if (!KK.aG(context.GetInput("limit")))
				{
					limit = int.Parse(context.GetInput("limit"));
				}
				if (!KK.aG(context.GetInput("resultsSoFar")))
				{
					resultsSoFar = int.Parse(context.GetInput("resultsSoFar"));
				}

				jNy aggregates = new jNy();
				// Aggregate paths and names are paired by index and lower-cased before being given
				// to the parser.
				for (int index = 0; index < context.GetInputCount("aggregatexpaths"); index++)
				{
					aggregates.W(context.GetInput("aggregatexpaths", index).ToLower(), context.GetInput("aggregatenames", index).ToLower());
				}
				if (!isMetadataInstances)
				{
					for (int index = 0; index < context.GetInputCount("elementmap:path"); index++)
					{
						elementMap.W(context.GetInput("elementmap:path", index).ToLower(), context.GetInput("elementmap:name", index).ToLower());
					}
				}
				if (!KK.aG(context.GetInput("subRepeatElement")))
				{
					parser.Y(context.GetInput("subRepeatElement"));
				}
				if (!KK.aG(context.GetInput("repeatElementXpath")))
				{
					repeatElement = context.GetInput("repeatElementXpath");
				}
				// Only the GET branch passes this object to parser.UE.
				parser.UE(this);

				if (isMetadataInstances)
				{
					parser.UR(1);
					parser.Ut(false);
					parser.Uo(false);
				}
				else
				{
					parser.D(false);
					parser.Uh("json");
					parser.Ux(aggregates);
				}
				parser.E(true);
				sendRequest = true;
			}
			else if (requestType.Equals("POST"))
			{
				request.VN(JsonContentType);
				postData = context.GetInput("postdata");
				sendRequest = true;
			}
			else if (requestType.Equals("PUT"))
			{
				if (isJsonPatch)
				{
					request.VN(JsonPatchContentType);
				}
				else
				{
					request.VN(JsonContentType);
				}
				postData = context.GetInput("postdata");
				request.FW(this.url);
				sendRequest = true;
			}
			else if (requestType.Equals("DELETE"))
			{
				sendRequest = true;
			}

			jQ client = new jQ(request);
			// The client receives this object. The O handler below is where incoming data is
			// handed to the parser.
			client.Y(this);

			if (postData != null)
			{
				client.Q(postData);
			}

			if (sendRequest)
			{
				// The element map and repeat element are applied just before sending, after every
				// branch has added its entries.
				parser.X(elementMap, repeatElement, true);

				try
				{
					client.F(requestType);
				}
				catch (MelmeTro.RSBException ex)
				{
					// HandleError either throws a more specific exception or returns. When it
					// returns, the failure is dropped and execution continues to the parser.
					HandleError(ex, asUserId);
				}
				finally
				{
					client.J();
				}
				// This check runs after client.J, so the client is finished before a parser error
				// is raised. parser.b runs only when no such error occurred.
				if (streamError != null)
				{
					throw streamError;
				}
				parser.b();
			}
		}//end exec
		/// <summary>
		/// Maps a failed call to an outcome. A message matching both 401 and Unauthorized becomes
		/// yT. A 404 code or one of the two listed 400 messages becomes BGG. With AsUserId set, the
		/// three permission messages are swallowed; any other error is rethrown unchanged.
		/// </summary>
		private void HandleError(MelmeTro.RSBException error, string asUserId)
		{
			string message = KK.BG(error);
			string code = error.GetCode();

			if ((KK.mY(message, "401", true) && KK.mY(message, "Unauthorized", true)))
			{
				throw new yT(code, error);
			}
			string[] notFoundMessages = new string[2] { "[400] Bad Request. 'file_version' is required.", "[400] Invalid metadata scope." };
			if ((KK.Rd("404", code)) || (KK.mH(notFoundMessages, ((message.Trim())), true)))
			{
				throw new BGG("Key not found!");
			}
			bool ignorable = false;
			string[] permissionMessages = new string[3] { "Access denied - insufficient permission", "User must accept custom terms of service before action can be taken.", "User needs to complete email confirmation" };

			// Permission messages are ignored only when AsUserId is set, so the same error still
			// fails a call without impersonation.
			if (!KK.aG(asUserId))
			{
				string[] messages = permissionMessages;
				int index = 0;
				for (; index < messages.Length; index++)
				{


					string permissionMessage = messages[index];
					if ((KK.mY(message, permissionMessage, true)))
					{
						ignorable = true;
					}
				}
			}
			if ((!ignorable))
			{
				throw error;
			}
		}
		public void jx(BmU<MelmeTro.RSBItem> items)
		{
		}
		public void FireItem(MelmeTro.RSBItem item)
		{
		}
		public void jl(int code, string text)
		{
		}
		public void B(string name, int code, string text)
		{
		}
		public void jj(int code, string text)
		{
		}
		public void jl(int code)
		{
		}
		public void jy(int code, string text)
		{
		}
		public void je(string name, string value)
		{
		}
		public void K(int code, string name, string text)
		{
		}
		public void jO(string text, bool[] flags)
		{
		}
		public void y(string first, string second, string third, string fourth, string fifth, bool flag)
		{
		}
		public void O(byte[] data, string name, string type, string text, bool[] flags)
		{
		}
		public void jj(string text)
		{
		}
		public void jy(int code)
		{
		}
		public void u(string name, int code, string text)
		{
		}
		/// <summary>
		/// Only event type 1 is handled. Its bytes are added to buffer, and what buffer.T returns
		/// goes to the parser. A parser RSBException is stored for Exec instead of being thrown
		/// inside the client.
		/// </summary>
		public void O(int eventType, long position, int length, byte[] data)
		{
			bool isData = (eventType == 1);
			if ((isData))
			{

				try
				{
					this.buffer.g(data);
					parser.U(this.buffer.T());
				}
				catch (MelmeTro.RSBException ex)
				{
					this.streamError = ex;
				}
			}
		}
		public string Info()
		{
			string info = null;
			return info;
		}
	}
}
