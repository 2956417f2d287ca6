using System;
using System.Data.SqlTypes;
using System.Data.Common; 
using System.Linq;
using System.Xml.XPath;

namespace rxo220u {
	/// <summary>
	/// Sends a REST request and streams the JSON response into rows.
	/// </summary>
	/// <remarks>
	/// <para>
	///   GET responses are paged by stream position or by offset; the request for the next page is reported in rows@next.
	/// </para>
	/// </remarks>
	internal class SXO:fV, Sn, uh, cl, cd {
		private SO Api;
		private string MSG_404;
		private int ErrorCode;

		///  <summary>
		///  Invoked when a single json object is deserialized
		///  </summary>
		///  <remarks>
		///  Used to perform logic on the deserialized json object
		///  </remarks>
		public void sL(cef b) {
			// RowCount counts rows seen on this page; it is compared with the item count below to
			// find the last row.
			++RowCount;

			cOA sc = b.Jg();

			if (!pO.YF(sc.MH("type"))) {

				if (pO.QN(sc.MH("type"), "error") &&
				    !(pO.QN(sc.MH("status"), "404") && !pO.YF(b.kc("recurring")))) {
					string errorMessage = "";

					// Every context_info error message is joined with ", "; the top-level
					// "message" is used only when there is none.
					if (!pO.YF(b.Jg().ND("context_info_errors_message", 0))) {
						int i = 0;
						do {
							errorMessage += b.Jg().ND("context_info_errors_message", i);

							i++;

							if (!pO.YF(b.Jg().ND("context_info_errors_message", i)))
								errorMessage += ", ";

						} while (!pO.YF(b.Jg().ND("context_info_errors_message", i)));

					} else {
						errorMessage = b.Jg().MH("message");
					}

					throw new Af(b.Jg().MH("status"), errorMessage);
				}
			}

			if (IGNORE_ERROR) {
				string errorMessage = (!pO.YF(b.Jg().MH("message"))) ? b.Jg().MH("message") : MSG_404;
				throw new Af(String.Concat(ErrorCode), errorMessage);
			}

			// Paging runs once, on the last row of the page, when RowCount reaches the number of
			// items parsed.
			if (Api.t().oc() == RowCount) {
				string next = "rows@next";
				// is there a next page? request next page
				if (!pO.YF(sc.ND("chunk_size", 0))) {
					// The stream position is read from the end of the Url, so stream_position=
					// must be the last parameter; the same holds for offset= below.
					if (Url.Contains("stream_position=")) {
						int spvalue         = Url.IndexOf("stream_position=")+"stream_position=".Length;
						long currentSPValue = Int64.Parse(Url.Substring (spvalue));
						Url = Url.Replace ("stream_position="+currentSPValue, "stream_position="+sc.ND("next_stream_position", 0));
					} else {
						Url += "&stream_position=" + sc.ND("next_stream_position", 0);
					}

					// A next-page request is reported only while the page held no more than
					// chunk_size items.
					if (Api.t().oc() <= Int32.Parse(sc.ND("chunk_size", 0))) {
						b.aa(next, "|" + Url + "|" + (RowCount+__rowCount));
					}
				} else if (!pO.YF(sc.ND("total_count", 0))) {
					if (Url.Contains("offset=")) {
						int offset          = Url.IndexOf("offset=");
						// Skips the 7 characters of "offset=" to reach the number.
						offset              += 7;
						int currentOffset   = Int32.Parse(Url.Substring(offset));
						// The offset moves on by at least 30; for example offset=0 with 12 rows
						// becomes offset=30.
						Url                 = Url.Replace ("offset="+currentOffset, "offset="+(currentOffset + Math.Max(RowCount, 30)));
					} else {
						Url += "&offset=" + (RowCount+__rowCount);
					}

					// With 40 results so far and total_count 40, no rows@next is written, which
					// ends the paging.
					if (RowCount+__rowCount < Int32.Parse(sc.ND("total_count", 0))) {
						b.aa(next, "|" + Url + "|" + (RowCount+__rowCount));
					}
				}
			}

			b.FL();
		}


		///  <summary>
		///  Executes the operation.
		///  </summary>
		public void HQ(cef b) {
			string accessToken = b.kc("accesstoken");

			// Validate access token is present.
			if (pO.YF(accessToken)) {
				throw SXt.R(
				           "500",
				           "You must provide the OAuth access token. Refer to the help documentation to obtain the access token."
				);
			}

			string sharedLinkPassword = "";
			string repeatingElementXpath = "/json";
			bool jsonPatch = false;
			bool fromStream = false;
			cut namespaces = new cut();
			Url = b.kc("url");
			string requestType = b.kc("requesttype");

			string query_table = b.kc("query:table");

			bool useFileMetadataInstances = pO.QN (query_table, "filemetadatainstances");
			Api = new SO(b);
			if (useFileMetadataInstances) {
				Api.st (false);
				Api.sJ (1);
				Api.sP (false);
			}
			Api.sH (true);
			Api.se(SO.x);
			SB hc = new SB(b.JQ());

			// The Bearer header is built from the same accesstoken checked above, so it is never
			// empty here.
			hc.x(JSON_CONTENT);
			hc.dI("Bearer " + b.kc("accesstoken"));

			string asUserId = b.kc("AsUserId");
			if (!pO.YF(asUserId)) {
				hc.q("As-User", asUserId);
			}

			hc.lx(Url);
			// These paths are always mapped so the paging fields can be read in sL with ND.
			namespaces.E("/json/next_stream_position", "next_stream_position");
			namespaces.E("/json/chunk_size", "chunk_size");
			namespaces.E("/json/total_count", "total_count");
			namespaces.E("/json/offset", "offset");

			if (!pO.YF(b.kc("sharedlinkpassword")))
				sharedLinkPassword = b.kc("sharedlinkpassword");

			if (!pO.YF(b.kc("sharedlink"))) {
				// A shared link is sent in the BoxApi header, adding the password only when one
				// was given.
				hc.q("BoxApi", "shared_link=" + b.kc("sharedlink") + (pO.YF(sharedLinkPassword) ? "" : "&shared_link_password=" + sharedLinkPassword));
			}else if(pO.QN("shareditems",query_table)) {
				SXt.f(query_table);
			}

			if (!pO.YF(b.kc("isjsonpatch"))) {
				jsonPatch = pO.QH(b.kc("isjsonpatch"), true);
			}

			string doc = null;
			//Handle GET requests
			if (requestType.Equals("GET")) {
				//Setup for aggregating the answer if needed

				//compute the correct limit
				if (!pO.YF(b.kc("limit")))
					Limit = Int32.Parse(b.kc("limit"));

				//set the "resultsSoFar"
				if (!pO.YF(b.kc("resultsSoFar")))
					__rowCount = Int32.Parse(b.kc("resultsSoFar"));

				cut aggregateCut = new cut();

				for (int i = 0; i < b.kF("aggregatexpaths"); i++) {
					// Aggregate paths and names are lowercased before use.
					aggregateCut.E(b.ay("aggregatexpaths", i).ToLower(), b.ay("aggregatenames", i).ToLower());
				}

				// The file metadata instance table uses its own settings and skips the element
				// map.
				if (!useFileMetadataInstances) {
					for (int i = 0; i < b.kF("elementmap:path"); i++) {
						namespaces.E(b.ay("elementmap:path",i).ToLower(),b.ay("elementmap:name",i).ToLower());
					}
				}
				//Setup the current parent element
				if (!pO.YF(b.kc("subRepeatElement"))) {
					Api.so(b.kc("subRepeatElement"));
				}

				if (!pO.YF (b.kc ("repeatElementXpath")))
					repeatingElementXpath = b.kc ("repeatElementXpath");

				Api.sM(this);
				if (useFileMetadataInstances) {
					Api.sJ (1);
					Api.st (false);
					Api.sP (false);
				} else {
					Api.sN (false);
					Api.sB ("json");
					Api.sF(aggregateCut);
				}
				Api.sH(true);
				fromStream = true;

			} else if (requestType.Equals("POST")) {
				hc.dW(JSON_CONTENT);
				doc = b.kc("postdata");
				fromStream = true;
			} else if (requestType.Equals("PUT")) {
				if (jsonPatch) {
					hc.dW(JSON_PATCH);
				} else {
					hc.dW(JSON_CONTENT);
				}

				doc = b.kc("postdata");
				hc.lx(Url);
				fromStream = true;

			} else if (requestType.Equals("DELETE")) {
				fromStream = true;
			}

			ct hd = new ct(hc);

			hd.d(this);

			if (doc != null) {
				hd.f(doc); //Send any POST / PUT data across
			}

			if (fromStream) {
				// The parser must be set up before the request is sent, because the response is
				// streamed through s as it arrives.
				Api.Y(namespaces, repeatingElementXpath, true);
				try {
					hd.G(requestType);
				}
				catch (Af ex) {
					// A metadata key that does not exist is reported as a 404 or as one of these 400 messages.
					if (pO.QN (ex.S (), "404") ||
					    pO.QN ("[400] Bad Request. 'file_version' is required. ", pO.Fh (ex)) ||
					    pO.Qy ("[400] Invalid metadata scope. ", pO.Fh (ex))) {
						// A missing metadata key is reported as a 404 or as one of these 400
						// messages, and all of them become JcB.
						throw new JcB ("Key not found!");
					}
					throw ex;
				}
				finally {
					hd.j();
				}
				if (Cause != null) {
					throw Cause;
				}
				Api.X();
			}
		}


		#region IStreamDeserializable

		public void ss(JQl<cOA> items){
		}
		public void yJ(cOA c) {
		}
		public void u(int level, string name) {
		}

		public void e(string name, int level, string val) {
		}

		public void k(int level, string name) {
		}

		public void v(int level) { }
		public void M(int level, string name) {
		}
		public void J(string name, string val) {
		}
		public void o(int level, string name, string val) {
		}
		public void F(string path, bool[] skip) {
		}
		public void W(string path, string val, string currentAttribute, string previousDir, string previousValue, bool done) {
		}
		public void s(byte[] key, string name_key, string val_key, string path, bool[] skip) {
		}
		public void u(string path) {
		}
		public void k(int level) {
		}
		public void r(string name, int level, string prop) {
		}

		public void s(int level, long curr, int total, byte[] b) {
			// Only level 1 chunks are passed to the parser; an Af raised while parsing is kept in
			// Cause and thrown after the request.
			if (level == 1) {
				try {
					con.n(b);
					Api.sI(con.E());
				} catch (Af ex) {
					Cause = ex;
				}
			}
		}
		#endregion

		///  <summary>
		///  Returns an explanation of the last error.
		///  </summary>
		///  <returns>
		///  A String containing the explanation.
		///  </returns>
		/// <remarks>
		/// <para>
		///   Whenever a procedure fails (returns false) this can be used to obtain an error message explaining what went wrong.
		/// </para>
		/// </remarks>
		public string yg() {
			string op=null;
			return op;
		}
		private int Limit = -1;
		private int RowCount = 0;
		private int __rowCount = 0;
		private string Url = "";
		private bool IGNORE_ERROR = false;
		private Bk con = new Bk();
		private Af Cause;
		public static readonly string JSON_CONTENT = "application/json";
		public static readonly string JSON_PATCH = "application/json-patch+json";
	}

}
