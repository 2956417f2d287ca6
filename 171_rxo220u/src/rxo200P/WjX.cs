/*
 * Runs a generic Box REST call described by the url, requesttype and postdata inputs. DD sets up
 * bearer auth, optional As-User and shared-link headers, and the parser's element map, then
 * registers this object as transfer listener. Body chunks arrive in w and go to the parser, which
 * calls Hw for each row. Hw raises errors the API reports inside the JSON, and on the last row
 * computes the next-page address from stream_position or offset, emitting it as rows@next in the
 * form "|url|count". url, rowCount, resultsSoFar, parser and lastError are shared between these
 * steps.
 */
using System;

namespace rxo200P
{
	internal class WjX : qL, WV, XU, @is, iL
	{
		public static readonly string W = "application/json";
		public static readonly string g = "application/json-patch+json";

		private int limit = -1;

		/// <summary>
		/// Rows seen in this response. Added to resultsSoFar, which carries the count from earlier
		/// pages.
		/// </summary>
		private int rowCount = 0;

		private int resultsSoFar = 0;

		private string url = "";

		private bool hasError = false;

		private Wg parser;

		private Oy buffer = new Oy();

		private string errorMessage;

		private int errorCode;

		/// <summary>
		/// Parse error caught in w and rethrown by DD once the request has finished.
		/// </summary>
		private HB lastError;

		public void Hw(iVj request)
		{
			this.rowCount++;
			iBq row = request.Ka();
			if (!LF.Sk(row.bP("type")))
			{
				// A row typed "error" throws with its status. The only exception is a 404 when the
				// "recurring" input is set.
				if (LF.CY(row.bP("type"), "error") && (!LF.CY(row.bP("status"), "404") || LF.Sk(request.Lu("recurring"))))
				{
					string message = "";
					// Indexed context_info_errors_message values are joined with ", " until the
					// first empty one, so "a" and "b" give "a, b". Without them the plain message
					// is used.
					if (!LF.Sk(request.Ka().PK("context_info_errors_message", 0)))
					{
						for (int index = 0; !LF.Sk(request.Ka().PK("context_info_errors_message", index)); index++)
						{
							message += request.Ka().PK("context_info_errors_message", index);
							if (!LF.Sk(request.Ka().PK("context_info_errors_message", index + 1)))
							{
								message += ", ";
							}
						}
					}
					else
					{
						message = request.Ka().bP("message");
					}
					throw new HB(request.Ka().bP("status"), message);
				}
			}
			if (this.hasError)
			{
				string message = (!LF.Sk(request.Ka().bP("message"))) ? request.Ka().bP("message") : this.errorMessage;
				throw new HB(this.errorCode.ToString(), message);
			}
			// Paging runs once rowCount reaches the count reported by parser.T().EL().
			if (parser.T().EL() == this.rowCount)
			{
				string key = "rows@next";
				// Stream paging: the existing stream_position value is replaced by
				// next_stream_position, or the parameter is appended when absent.
				if (!LF.Sk(row.PK("chunk_size", 0)))
				{
					if (this.url.Contains("stream_position="))
					{
						int index = this.url.IndexOf("stream_position=") + "stream_position=".Length;
						string position = iPV.V(this.url, index);
						this.url = LF.Xf(this.url, "stream_position=" + position, "stream_position=" + row.PK("next_stream_position", 0));
					}
					else
					{
						this.url = this.url + "&stream_position=" + row.PK("next_stream_position", 0);
					}
					// The next link is emitted only while that count does not exceed chunk_size.
					if (parser.T().EL() <= int.Parse(row.PK("chunk_size", 0)))
					{
						request.Rv(key, string.Concat(new object[]
						{
							"|",
							this.url,
							"|",
							this.rowCount + this.resultsSoFar
						}));
					}
				}
				else if (!LF.Sk(row.PK("total_count", 0)))
				{
					// Offset paging moves the offset forward by at least 30: offset=0 with 12 rows
					// becomes offset=30, and with 100 rows offset=100.
					if (this.url.Contains("offset="))
					{
						int index = this.url.IndexOf("offset=");
						// 7 is the length of "offset=", so index points at the number.
						index += 7;
						int offset = int.Parse(iPV.V(this.url, index));
						this.url = LF.Xf(this.url, "offset=" + offset, "offset=" + (offset + System.Math.Max(this.rowCount, 30)));
					}
					else
					{
						this.url = this.url + "&offset=" + (this.rowCount + this.resultsSoFar);
					}
					// A next link is emitted only while fewer rows than total_count have been
					// returned, for example 100 + 0 < 250.
					if (this.rowCount + this.resultsSoFar < int.Parse(row.PK("total_count", 0)))
					{
						request.Rv(key, string.Concat(new object[]
						{
							"|",
							this.url,
							"|",
							this.rowCount + this.resultsSoFar
						}));
					}
				}
			}
			request.KP();
		}

		public void DD(iVj request)
		{
			string accessToken = request.Lu("accesstoken");
			// Without an access token the call fails before any request is built.
			if (LF.Sk(accessToken))
			{
				throw WjM.J("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", new object[0]);
			}
			string sharedLinkPassword = "";
			string repeatXpath = "/json";
			bool isJsonPatch = false;
			bool execute = false;
			iPF elementMap = new iPF();
			this.url = request.Lu("url");
			string requestType = request.Lu("requesttype");
			string table = request.Lu("query:table", new object[0]);
			this.parser = new Wg(request);
			this.parser.l(true);
			this.parser.I(Wg.M, new object[0]);
			Wi http = new Wi(request.Ky());
			http.n(WjX.W);
			http.k("Bearer " + request.Lu("accesstoken"));
			string asUserId = request.Lu("AsUserId");
			if (!LF.Sk(asUserId))
			{
				http.l("As-User", asUserId);
			}
			http.Av(this.url);
			// These mappings expose the paging fields as columns so Hw can read them with PK.
			elementMap.t("/json/next_stream_position", "next_stream_position");
			elementMap.t("/json/chunk_size", "chunk_size");
			elementMap.t("/json/total_count", "total_count");
			elementMap.t("/json/offset", "offset");
			if (!LF.Sk(request.Lu("sharedlinkpassword")))
			{
				sharedLinkPassword = request.Lu("sharedlinkpassword");
			}
			if (!LF.Sk(request.Lu("sharedlink")))
			{
				// A shared link is sent in the BoxApi header, with the password appended only when
				// one is given.
				http.l("BoxApi", "shared_link=" + request.Lu("sharedlink") + ((!LF.Sk(sharedLinkPassword)) ? ("&shared_link_password=" + sharedLinkPassword) : ""));
			}
			else if (LF.CY("shareditems", table))
			{
				WjM.J(table);
			}
			if (!LF.Sk(request.Lu("isjsonpatch")))
			{
				isJsonPatch = LF.Cf(request.Lu("isjsonpatch"), true);
			}
			string postData = null;
			if (requestType.Equals("GET"))
			{
				if (!LF.Sk(request.Lu("limit")))
				{
					// limit and resultsSoFar are read with int.Parse, so non-numeric inputs throw
					// a FormatException.
					this.limit = int.Parse(request.Lu("limit"));
				}
				if (!LF.Sk(request.Lu("resultsSoFar")))
				{
					this.resultsSoFar = int.Parse(request.Lu("resultsSoFar"));
				}
				iPF aggregates = new iPF();
				// Aggregate and element map paths and names are lowercased before registration.
				for (int i = 0; i < request.Lv("aggregatexpaths"); i++)
				{
					aggregates.t(request.RO("aggregatexpaths", i).ToLower(), request.RO("aggregatenames", i).ToLower());
				}
				for (int i = 0; i < request.Lv("elementmap:path"); i++)
				{
					elementMap.t(request.RO("elementmap:path", i).ToLower(), request.RO("elementmap:name", i).ToLower());
				}
				if (!LF.Sk(request.Lu("subRepeatElement")))
				{
					this.parser.p(request.Lu("subRepeatElement"));
				}
				if (!LF.Sk(request.Lu("repeatElementXpath")))
				{
					repeatXpath = request.Lu("repeatElementXpath");
				}
				this.parser.F(this);
				this.parser.l(true);
				this.parser.d(false);
				this.parser.m("json");
				this.parser.o(aggregates);
				execute = true;
			}
			else if (requestType.Equals("POST"))
			{
				http.ld(WjX.W);
				postData = request.Lu("postdata");
				execute = true;
			}
			else if (requestType.Equals("PUT"))
			{
				// PUT sends the json-patch content type only when isjsonpatch is set; otherwise it
				// sends plain JSON.
				if (isJsonPatch)
				{
					http.ld(WjX.g);
				}
				else
				{
					http.ld(WjX.W);
				}
				postData = request.Lu("postdata");
				http.Av(this.url);
				execute = true;
			}
			else if (requestType.Equals("DELETE"))
			{
				execute = true;
			}
			// For any request type other than GET, POST, PUT or DELETE, execute stays false and
			// nothing is sent.
			iP client = new iP(http);
			// Registering this object routes body chunks to w.
			client.p(this);
			if (postData != null)
			{
				client.t(postData);
			}
			if (execute)
			{
				// The element map and repeat path must be set before sending, because parsing
				// starts as the chunks arrive.
				this.parser.t(elementMap, repeatXpath, true);
				try
				{
					client.s(requestType);
				}
				catch (HB ex)
				{
					// A 404 and these two specific 400 messages become a "Key not found!" error;
					// any other HB is rethrown unchanged.
					if (LF.CY(ex.k(), "404") || LF.CY("[400] Bad Request. 'file_version' is required. ", LF.jQ(ex)) || LF.CL("[400] Invalid metadata scope. ", LF.jQ(ex)))
					{
						throw new de("Key not found!");
					}
					throw ex;
				}
				finally
				{
					client.g();
				}
				// Errors raised inside w cannot leave the transfer, so they surface here, after
				// the client is released.
				if (this.lastError != null)
				{
					throw this.lastError;
				}
				this.parser.r();
			}
		}

		public void Hy(ked<iBq> rows)
		{
		}

		/// <summary>
		/// These callbacks have empty bodies, so w(int, long, int, byte[]) is the only transfer
		/// callback that acts.
		/// </summary>
		public void Rf(iBq row)
		{
		}

		public void L(int code, string text)
		{
		}

		public void q(string name, int code, string text)
		{
		}

		public void b(int code, string text)
		{
		}

		public void b(int code)
		{
		}

		public void K(int code, string text)
		{
		}

		public void N(string name, string value)
		{
		}

		public void C(int code, string name, string text)
		{
		}

		public void i(string name, bool[] flags)
		{
		}

		public void y(string first, string second, string third, string fourth, string fifth, bool flag)
		{
		}

		public void w(byte[] data, string first, string second, string third, bool[] flags)
		{
		}

		public void K(string text)
		{
		}

		public void N(int code)
		{
		}

		public void M(string name, int code, string text)
		{
		}

		/// <summary>
		/// Streaming callback. Only type 1 chunks are buffered and fed to the parser, and parse
		/// errors are kept in lastError and thrown after the request.
		/// </summary>
		public void w(int type, long offset, int count, byte[] data)
		{
			if (type == 1)
			{
				try
				{
					buffer.I(data);
					this.parser.r(buffer.HP());
				}
				catch (HB ex)
				{
					this.lastError = ex;
				}
			}
		}

		public string Dx()
		{
			string result = null;
			return result;
		}
	}
}
