/*
 * Sends one JSON POST to a query endpoint and hands the parsed records back to the running job. GX
 * checks that the response-mapping inputs come in matching counts and builds a key-to-attribute
 * table from them. It then posts the body built by C to the URL with ING.C appended and passes
 * this object to the client. yG handles each parsed record and forwards rows to job.LR, up to
 * rowLimit. When the request fails with a body, GX parses that body again in errorResponseMode so
 * yG captures the ResponseStatus record, and the thrown error is built from it.
 */
using System;

namespace cpo160t
{
	class INo : ING, qE, FX
	{
		/// <summary>
		/// Builds the operation's rsb:info description, with the shared ING.U block placed right
		/// after the opening tag; names ending in '#' are the collections read by index with RK in
		/// GX and C.
		/// </summary>
		public string RX()
		{
			IGh sb = new IGh();
			sb.cb("<rsb:info                                desc='Performs an SELECT (post) on the desired PreEmptive Analytics Workbench query.' >");
			sb.cb(ING.U);
			sb.cb("<input name='URL'                        desc='The URL, including query parameters, to the PreEmptive Analytics Workbench.' required=true />");
			sb.cb("<input name='User'                       desc='The user who is authenticating to the PreEmptive Analytics Workbench.' required=false />");
			sb.cb("<input name='Password'                   desc='The password used to authenticate to the PreEmptive Analytics Workbench.' />");
			sb.cb("<input name='AuthScheme'                 desc='The authorization method to use.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='NONE' />");
			sb.cb("<input name='JSONRequestPath#'           desc='Collection of JSON Paths used to generate the request body, each path must have an JSONRequestValue matching it.' />");
			sb.cb("<input name='JSONRequestValue#'          desc='Collection of JSON Path values, each value must have an JSONRequestPath matching it.' />");
			sb.cb("<input name='RepeatElement'              desc='The JSON path of the repeated element. e.g /Response/Users/User' />");
			sb.cb("<input name='SubRepeatElement'           desc='The JSON path of the sub repeated element (ie a line item). e.g /json/$resources/salesOrderLines/$resources' />");
			sb.cb("<input name='JSONResponsePath#'          desc='Collection of JSON Paths to be renamed, each path must have an JSONResponseAttrName matching it.' />");
			sb.cb("<input name='JSONResponseAttrName#'      desc='Collection of JSON Path attribute names (the attribute name the JSONResponsePath will be output as), each path must have an JSONResponsePath matching it.' />");
			sb.cb("<input name='JSONResponseFieldName#'     desc='Collection of JSON field names as returned in the response, each path must have an JSONResponsePath matching it.' />");
			sb.cb("<input name='JSONArrayResponsePath#'     desc='Collection of JSON Paths to be renamed and put in an array, each path must have an JSONArrayResponseAttrName matching it.' />");
			sb.cb("<input name='JSONArrayResponseAttrName#' desc='Collection of JSON Path attribute names (the attribute name the JSONArrayResponsePath will be output as), each path must have an JSONArrayResponsePath matching it.' />");
			sb.cb("<input name='ResponseJSON'               desc='The response JSON from a previous request, skips the request, and parses this as the response.' />");
			sb.cb("<output name='*'                         desc='Entities may be returned with many values.' />");
			sb.cb("</rsb:info>");
			return sb.ToString();
		}

		/// <summary>
		/// N is set first because C, called later through h.h, reads the request inputs from it.
		/// </summary>
		public void GX(IuS job)			{
			N = job;
			var xml = ITa.i(job.Lt("ResponseXML"), "");
			// The checks and the request run only when ITa.uo returns false for the ResponseXML
			// input; otherwise GX returns without emitting anything.
			if(!ITa.uo(xml)) {
				v(this);
				if(ITa.k(job.Lt("UseHTTPTestFile"), false)) {
					R = true;
				}

				// The counts are compared before any index is read, so the loop below never
				// indexes past the end of a shorter JSONResponseAttrName or JSONResponseFieldName
				// list.
				if(job.LH("JSONResponsePath") != job.LH("JSONResponseAttrName")) {
					throw new IuE("EvbeNiaOpsReceiveData",
						"You must specify an JSONResponsePath for each JSONResponseAttrName, and vice versa.");
				}

				if(job.LH("JSONResponsePath") != job.LH("JSONResponseFieldName")) {
					throw new IuE("EvbeNiaOpsReceiveData",
						"You must specify an JSONResponsePath for each JSONResponseFieldName, and vice versa.");
				}

				var fieldXpaths = new IcZ<string, string>();
				for(var x = 0; x < job.LH("JSONResponsePath"); x++)
				{
					// An empty path keys the entry by field name alone; otherwise field name and
					// path are joined by '|', e.g. field Count with path /json/rows gives
					// Count|/json/rows, and either way the entry's value is the output attribute
					// name.
					if(job.RK("JSONResponsePath", x).Length <= 0)
					{
						fieldXpaths.p(job.RK("JSONResponseFieldName", x), job.RK("JSONResponseAttrName", x));
					}
					else
					{
						fieldXpaths.p(job.RK("JSONResponseFieldName", x) + "|" + job.RK("JSONResponsePath", x),
							job.RK("JSONResponseAttrName", x));
					}
				}
				p(fieldXpaths);
				serviceUrl = ITa.i(job.Lt("URL"), "");
				var h = new INa(job.yZ(), ING.w(job));

				// A '/' is added only when the URL does not already end in one, so host/api
				// becomes host/api/ plus ING.C; an empty URL has LastIndexOf -1 equal to Length -
				// 1 and so gets no slash.
				h.T(serviceUrl + (serviceUrl.LastIndexOf('/') != serviceUrl.Length - 1 ? "/" : "")  + ING.C);
				h.q("PostDataAfterNegotiate=false");
				h.f("application/json");
				h.n("application/json; charset=utf-8");
				h.w(true);
				h.E(this);
				// The body is built before sending, so a JSONRequestPath/JSONRequestValue count
				// mismatch in C throws before any request goes out.
				h.h(C());

				try			{
					h.p();
				}
				catch(IuE e)			{
					// With no response body there is nothing to parse, so only the original
					// message is rethrown under the operation's error code.
					if(ITa.uo(h.Y())) {
						throw new IuE("EvbeNiaOpsReceiveData", e.g());
					}
					// errorResponseMode must be set before parsing so that yG stores the
					// /json/ResponseStatus record in errorStatus instead of counting and emitting
					// it as a row.
					errorResponseMode = true;
					var rc = new IFI(job);
					rc.O(this);
					rc.Y(null, "/json/ResponseStatus", true);
					rc.B(h.Y());
					rc.Y();

					// A status with a Message yields ErrorCode:Message; no status, or a status
					// without a Message, yields the original error text followed by ITa.ut of the
					// ResponseXML input.
					if(errorStatus == null) {
						throw new IuE("EvbeNiaOpsReceiveData", e.g() + ":" + ITa.ut(xml));
					} else if(!ITa.uo(errorStatus.GetAttr("Message"))) {
						throw new IuE("EvbeNiaOpsReceiveData", errorStatus.GetAttr("ErrorCode") + ":" + errorStatus.GetAttr("Message"));
					} else {
						throw new IuE("EvbeNiaOpsReceiveData", e.g() + ":" + ITa.ut(xml));
					}
				}

				if(H != null) {
					throw H;
				}
			}
		}

		/// <summary>
		/// Builds the JSON request body from N's paired JSONRequestPath and JSONRequestValue
		/// inputs, taken in index order.
		/// </summary>
		public string C()
		{
			if(N.LH("JSONRequestPath") != N.LH("JSONRequestValue"))
			{
				throw new IuE("EvbeNiaOpsReceiveData",
					"You must specify an JSONRequestPath for each JSONRequestValue, and vice versa.");
			}

			var writer = new IFB();
			writer.p(false);
			for(var x = 0; x < N.LH("JSONRequestPath"); x++)
			{
				var rPath = N.RK("JSONRequestPath", x);
				// A value starting with '[' or '{', such as INr's [] for /json/aggregate_on, goes
				// through writer.w; any other value, such as a query name, goes through writer.h
				// with IFJ.G.
				if(N.RK("JSONRequestValue", x).StartsWith("[") || N.RK("JSONRequestValue", x).StartsWith("{"))
				{
					writer.w(rPath, N.RK("JSONRequestValue", x));
				}else{
					writer.h(rPath, N.RK("JSONRequestValue", x), IFJ.G);
				}
			}

			var s = writer.ToString();
			return s;
		}

		public void yG(IuS job)			{
			// While an error body is being parsed, each record is kept as errorStatus and never
			// forwarded, so a later record replaces an earlier one.
			if(errorResponseMode) {
				errorStatus = job.LP();
				return;
			}
			
			rowsSeen++;
			// rowLimit 0 means no limit; with rowLimit 5 the sixth and later records still raise
			// rowsSeen but never reach job.LR.
			if(rowLimit != 0 && rowsSeen > rowLimit) {
				return;
			}

			job.LR();
		}

		//----------------------------------------------------------------------------
		protected internal bool errorResponseMode = false;
		/// <summary>
		/// Filled by yG in error mode; if it is still null after parsing, GX throws the fallback
		/// message.
		/// </summary>
		protected internal IkE errorStatus = null;
		protected internal int rowsSeen = 0;
		protected internal int rowLimit = 0;
		/// <summary>
		/// The URL input as GX reads it, before the trailing slash and ING.C are added.
		/// </summary>
		protected internal string serviceUrl = "";
	}
}
