/*
 * Two Marketo operations: HAc sends an INSERT, UPDATE or DELETE to the Marketo REST API, and HAM
 * reads tags from the Marketo SOAP service. In each class, rJ returns the descriptor text for the
 * inputs and outputs, and Cv reads the inputs, builds and sends the request, and hands the
 * response to a parser registered with the object itself. CS handles the rows that come back. In
 * HAc, fields carry state between the two methods: v selects error-row handling, ccs keeps the
 * error row, and J holds an exception that Cv throws once parsing is over.
 */
using System;
using System.Security;

using MelmeTro;

namespace dko150L
{
	class HAc : HAw, lz, jH
	{
		/// <summary>
		/// Returns the descriptor text only; the inputs it names are the ones Cv reads.
		/// </summary>
		public string rJ()
		{
			HKG info = new HKG();
			info.AX("<rsb:info                                desc='Performs an INSERT, UPDATE, or DELETE on the desired Marketo REST API object.' >");
			info.AX(w);
			info.AX(y);
			info.AX("<input name='RESTEndpoint'               desc='The Endpoint of the Marketo REST web service.' />");
			info.AX("<input name='Resource'                   desc='The resource to retrieve from the Marketo REST web service. This value is appended to the RESTEndpoint.' />");
			info.AX("<input name='Token'                      desc='The OAuth access token used to authenticate with Marketo.' required=true />");
			info.AX("<input name='QueryParamName#'            desc='Collection of query parameter names, each name must have a QueryParamValue matching it.' />");
			info.AX("<input name='QueryParamValue#'           desc='Collection of query parameter values, each value must have an QueryParamName matching it.' />");
			info.AX("<input name='JSONRequestPath#'           desc='Collection of JSON XPaths to be sent in the request, each xpath must have an JSONRequestValue matching it.' />");
			info.AX("<input name='JSONRequestValue#'          desc='Collection of JSON XPath values, each value must have an JSONRequestPath matching it.' />");
			info.AX("<input name='Operation'                  desc='The type of operation you wish to perform when submitting the Marketo data.' values='INSERT,UPDATE,DELETE' required=true />");
			info.AX("<input name='ErrorOnReason'              desc='Determines whether an exception will be thrown if a ReasonCode is found.' values='TRUE,FALSE' default='TRUE'  />");
			info.AX("<input name='UseBulk'                    desc='Determines whether the bulk API should be used.' values='TRUE,FALSE' default='FALSE'  />");
			info.AX("<output name='*'                         desc='Entities may be returned with many values.' />");
			info.AX("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		/// <summary>
		/// Sends one REST request built from the inputs and parses the JSON reply. It raises an
		/// error found in the reply only after parsing has finished, because CS records failures in
		/// J instead of throwing them.
		/// </summary>
		public void Cv(HFA context)
		{
			// Kept in ccq so that BuildRequestBody can read the JSONRequest inputs later.
			ccq = context;
			bool useBulk = HVz.n(context.oP("UseBulk"), false);
			string operation = context.oP("Operation");
			errorOnReason = HVz.n(context.oP("ErrorOnReason"), true);

			// CS reads these columns back by their lowercase names, such as requestsuccess and
			// reasoncode.
			HKy columnMap = new HKy();
			columnMap.M("/json/success", "RequestSuccess");
			columnMap.M("/json/errors/code", "ErrorCode");
			columnMap.M("/json/errors/message", "ErrorMessage");
			columnMap.M("/json/result/reasons/code", "ReasonCode");
			columnMap.M("/json/result/reasons/message", "ReasonMessage");

			R = new Hje(ccq);
			R.w(true);
			R.I(this);
			R.L(false);
			R.H(Hje.u);

			// Query names and values pair up by position, so their counts must match.
			if(context.oh("QueryParamName") != context.oh("QueryParamValue"))
			{
				throw new HFz("MarketoOpsReceiveData", "You must specify a QueryParamName for each QueryParamValue, and vice versa.");
			}

			HKG url = new HKG();
			url.AX(HVz.Q(context.oP("RESTEndpoint"), ""));
			int restIndex = url.y("rest");
			// The endpoint is accepted only when "rest" is found at one of two positions counted
			// back from url.Q(): 4 or 5. The error message below describes this as the URL ending
			// with "rest".
			if(restIndex == (url.Q() - 4) || (restIndex == (url.Q() - 5)))
			{
				// For bulk requests, the part before "rest" is kept and "bulk" is put in place of
				// "rest".
				if(useBulk)
				{
					string baseUrl = HKS.V(url, 0, restIndex);
					url.O(0);
					url.AX(baseUrl).AX("bulk");
				}
			}
			else
			{
				throw new HFz("MarketoOpsReceiveData", "Invalid URL specified.  Please ensure that you the Marketo REST API Endpoint URL is properly specified (the URL should end with 'rest').");
			}

			string resource = HVz.Q(context.oP("Resource"), "");
			if(url.y("/") != (url.Q() - 1))
			{
				url.AX("/");
			}
			url.AX("v1/");
			if(resource.IndexOf('/') == 0)
			{
				url.AX(HKS.Q(resource, 1));
			}
			else
			{
				url.AX(resource);
			}

			c = new HAG(context.oT());
			c.R((lK)this);
			// The Token input is sent as a Bearer value under the Authorization name.
			c.x("Authorization", "Bearer " + context.oP("token"));
			if(useBulk)
			{
				c.O(url.ToString());
				
				for(int i = 0; i < context.oh("QueryParamName"); i++)
				{
					// In bulk mode, a pair named "file" is treated apart from the other pairs. The
					// name is compared after ToLower, so "File" and "FILE" also match.
					if(context.To("QueryParamName", i).ToLower().Equals("file"))
					{
						c.L("file", context.To("QueryParamValue", i));
					}
					else
					{
						c.y(context.To("QueryParamName", i), context.To("QueryParamValue", i));
					}
				}
			}
			else
			{
				// Operation is used only here, so INSERT and UPDATE produce the same URL. Only
				// DELETE adds the _method=DELETE pair.
				url.AX("?");
				if(HKS.E(operation, "DELETE"))
				{
					url.AX("_method=DELETE&");
				}
				for(int i = 0; i < context.oh("QueryParamName"); i++)
				{
					if(i > 0)
					{
						url.AX("&");
					}
					// Names and values are percent-encoded. For example, the name "id" with the
					// value "a b" becomes "id=a%20b", and each pair after the first is preceded by
					// "&".
					url.AX(Uri.EscapeDataString(HVz.Q(context.To("QueryParamName", i), ""))).AX("=").AX(Uri.EscapeDataString(HVz.Q(context.To("QueryParamValue", i), "")));
				}
				c.O(url.ToString());
				c.E("UTF-8");
				c.G("application/json");
			}

			HKR<string> rootPaths = new HKR<string>();
			rootPaths.Add("/json/result");
			rootPaths.Add("/json/errors");
			R.F(columnMap, rootPaths, true);

			string response;
			try
			{
				if(useBulk)
				{
					response = c.L();
				}
				else 
				{
					// The JSON body is sent only in the non-bulk case.
					c.t(BuildRequestBody());
					response = c.R();
				}
			}
			catch(HFz ex)
			{
				// With no text from c.j() there is nothing to parse, so the original error message
				// is kept.
				if(HVz.bz(c.j()))
				{
					throw new HFz("MarketoOpsReceiveData", ex.s());
				}
				// Setting v before parsing makes CS store the row in ccs instead of checking it,
				// so the checks below can read the error code and message.
				v = true;
				Hje errorParser = new Hje(context);
				errorParser.R(null, "/json/errors", true);
				errorParser.E(c.j());
				errorParser.O();
				if(ccs == null)
				{
					throw new HFz("MarketoOpsReceiveData", ex.s() + ":" + HVz.SJ(c.j()));
				}
				if(!HVz.bz(ccs.GetAttr("message")))
				{
					throw new HFz("MarketoOpsReceiveData", ccs.GetAttr("code") + ":" + ccs.GetAttr("message"));
				}
				throw new HFz("MarketoOpsReceiveData", ex.s() + ":" + HVz.SJ(c.j()));
			}

			// J is set by CS during parsing. A later failing row replaces the exception stored by
			// an earlier one.
			if(J != null)
			{
				throw J;
			}

			if(!HVz.bz(ccq.oP("")))
			{
				R.F(response, columnMap, rootPaths, true);
			}
		}

		/// <summary>
		/// Builds the JSON request body from JSONRequestPath i paired with JSONRequestValue i. It
		/// relies on Cv having stored ccq first.
		/// </summary>
		private string BuildRequestBody()
		{
			if(ccq.oh("JSONRequestPath") != ccq.oh("JSONRequestValue"))
			{
				throw new HFz("MarketoOpsSendData", "You must specify an JSONRequestPath for each JSONRequestValue, and vice versa.");
			}
			Hjw json = new Hjw();
			for(int i = 0; i < ccq.oh("JSONRequestPath"); i++)
			{
				json.M(HVz.Q(ccq.To("JSONRequestPath", i), ""), HVz.Q(ccq.To("JSONRequestValue", i), ""), HjH.A);
			}
			string result = json.ToString();
			return result;
		}

		/// <summary>
		/// Called back for each parsed row. In normal mode a row is passed on only if its request
		/// succeeded and, when errorOnReason holds, it also carries no reason code.
		/// </summary>
		public void CS(HFA context)
		{
			if(v)
			{
				ccs = context.@or();
			}
			else
			{
				Hcz row = context.@or();
				
				// The success check comes first, so a failed request reports its error code even
				// when reason codes are also present.
				if(!HVz.n(row.GetAttr("requestsuccess"), false))
				{
					J = new HFz("MarketoOpsReceiveData", "Marketo Request Failed - " + row.GetAttr("errorcode") + ": " + row.GetAttr("errormessage"));
				}
				else if(errorOnReason && !HVz.bz(row.GetAttr("reasoncode")))
				{
					J = new HFz("MarketoOpsReceiveData", "Marketo Request Failed - " + row.GetAttr("reasoncode") + ": " + row.GetAttr("reasonmessage"));
				}
				else
				{
					context.oA();
				}
			}
		}

		protected internal bool errorOnReason = true;
	}

	class HAM : HBd, lz, je
	{
		/// <summary>
		/// Returns the tag descriptor; the Type and Value outputs match the columns CS fills.
		/// </summary>
		public string rJ()
		{
			HKG info = new HKG();
			info.AX("<rsb:info                                desc='Performs a SELECT on Marketo Tags.' >");
			info.AX(X);
			info.AX("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
			info.AX("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
			info.AX("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
			info.AX("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
			info.AX("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
			info.AX("<output name='Type'                      desc='The tag type.' />");
			info.AX("<output name='Value'                     desc='The tag value.' />");
			info.AX("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		/// <summary>
		/// Sends a SOAP request unless a ResponseXML input is given, in which case that XML is
		/// parsed in its place. Each tag becomes a row, with its stringItem values read at
		/// valuePath.
		/// </summary>
		public void Cv(HFA context)
		{
			t = context;
			string responseXml = HVz.Q(context.oP("ResponseXML"), "");
			string rowPath = "/Envelope/Body/successGetTags/result/tagList/tag";
			string valuePath = "/Envelope/Body/successGetTags/result/tagList/tag/values/stringItem";

			if(HVz.bz(responseXml))
			{
				ccp = HVz.Q(context.oP("UserID"), "");
				J = HVz.Q(context.oP("EncryptionKey"), "");
				// Only "GetTags" gets a params body; any other operation leaves body empty before
				// it is wrapped by this.H.
				string operation = context.oP("SOAPOperation");
				string endpoint = HVz.Q(context.oP("SOAPEndpoint"), "");
				L = new HAG(context.oT());
				L.O(endpoint);
				L.G("application/xml");
				L.E("UTF-8");

				HKG body = new HKG();
				if(operation.Equals("GetTags"))
				{
					body.AX("<ns1:params").AX(operation).AX(">");
					body.AX(BuildTagFilter(HVz.Q(context.oP("SOAPWhere"), "")));
					body.AX("</ns1:params").AX(operation).AX(">");
					rowPath = "/Envelope/Body/successGetTags/result/tagList/tag";
					valuePath = "/Envelope/Body/successGetTags/result/tagList/tag/values/stringItem";
				}

				string soapRequest = this.H(body.ToString());
				L.t(soapRequest);
				try
				{
					responseXml = L.R();
				}
				catch(HFz ex)
				{
					w(this, ex, L.j(), "MarketoTags");
				}
			}

			HjO parser = new HjO(context);
			parser.R(this);
			parser.Q(true);
			parser.O(false);
			parser.t(valuePath);
			parser.s(responseXml, new HKy(), rowPath, true);

			HAG.H();
		}

		/// <summary>
		/// Turns a where clause into a tagList XML filter. Only the Type and Value columns are
		/// allowed, and both must use the EQ operator. An empty where skips all filter handling.
		/// </summary>
		public string BuildTagFilter(string where)
		{
			HKG result = new HKG();
			if(where.Length > 0)
			{
				HKc<string, string> filters = new HKc<string, string>();
				HKc<string, string> operators = new HKc<string, string>();
				F(where, filters, operators);
				string tagType = HVz.Q(filters.s("Type"), "");
				// Type and Value are removed from filters once read, so whatever is left
				// afterwards counts as an invalid column.
				filters.Q("Type");
				string[] values = new string[]{};
				if(filters.ContainsKey("Value"))
				{
					if(!operators.s("Value").ToUpper().Equals("EQ"))
					{
						throw new HFz("MarketoOpsTags", "Invalid operator. Value must be specified using the '=' operator.");
					}
					// The '|' separator lets several values go in one Value condition, and each
					// one becomes its own stringItem.
					values = HVz.Hw(filters.s("Value"), "|");
					filters.Q("Value");
				}
				if(tagType.Length > 0 || values.Length > 0)
				{
					result.AX("<tagList>");
					result.AX("<tag>");
					if(tagType.Length > 0)
					{
						if(!operators.s("Type").ToUpper().Equals("EQ"))
						{
							throw new HFz("MarketoOpsTags", "Invalid operator. Type must be specified using the '=' operator.");
						}
						// SecurityElement.Escape keeps user text from breaking the XML; for
						// example, "a&b" becomes "a&amp;b".
						result.AX("<type>").AX(SecurityElement.Escape(tagType)).AX("</type>");
					}
					if(values.Length > 0)
					{
						result.AX("<values>");
						for(int i = 0; i < values.Length; i++)
						{
							result.AX("<stringItem>").AX(SecurityElement.Escape(values[i])).AX("</stringItem>");
						}
						result.AX("</values>");
					}
					result.AX("</tag>");
					result.AX("</tagList>");
				}
				// This check runs after the XML is built, so any unknown column fails the whole
				// filter.
				if(filters.E() > 0)
				{
					throw new HFz("MarketoOpsTags", "Invalid filter columns specified: " + c(filters));
				}
			}
			string filterXml = result.ToString();
			return filterXml;
		}

		/// <summary>
		/// Copies each tag's values_stringitem column into the value column named as an output in
		/// rJ. That column name matches the values/stringItem part of valuePath.
		/// </summary>
		public void CS(HFA context)
		{
			if(I)
			{
				R = context.@or();
			}
			else
			{
				Hcz row = context.@or();
				// The value -1 means the column has not been looked up yet, so the index is found
				// once on the first row and reused for the rows after it.
				if(valueIndex < 0)
				{
					valueIndex = row.GetAttrIndex("values_stringitem");
				}
				row.SetAttr("value", row.GetAttr(valueIndex));
				context.oA();
			}
		}

		protected internal int valueIndex = -1;
	}
}
