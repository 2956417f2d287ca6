/*
 * Runs a Marketo REST query and turns the JSON reply into rows. Execute builds a JsonPathMap from
 * the JSONResponsePath inputs plus fixed success, paging and error paths. Unless ResponseJSON is
 * supplied, it assembles the URL from RESTEndpoint, an optional bulk base, v1 and Resource, and
 * sends the request with a bearer token. MapRecord handles each row: it records LastError when
 * requestsuccess is not true, or maps attribute name and value pairs into lowercase columns
 * through AttributeNameMap. HasPendingResult makes MapRecord keep the row in RowSet while an error
 * body is parsed.
 */
using System;

namespace MarketoConnector
{
	internal class MarketoOpsReceiveData : MarketoConnectorBase, ActionBase, IRequestHandler
	{
		/// <summary>
		/// Built from colAttributeName and colName in Execute; MapRecord replaces an attribute name
		/// with the mapped value when that name is a key.
		/// </summary>
		protected internal ParameterMap<string, string> AttributeNameMap;

		/// <summary>
		/// Returns fixed rsb:info metadata; only the namespace and connection inputs come from
		/// MarketoConnectorBase.
		/// </summary>
		public String Describe()
		{
			StringAccumulator info = new StringAccumulator();
			info.fD("<rsb:info                                desc='Performs an SELECT on the desired Marketo REST API query.' >");
			info.fD(MarketoConnectorBase.NamespaceDeclaration);
			info.fD(MarketoConnectorBase.ConnectionInputs);
			info.fD("<input name='RESTEndpoint'               desc='The Endpoint of the Marketo REST web service.' />");
			info.fD("<input name='Resource'                   desc='The resource to retrieve from the Marketo REST web service. This value is appended to the RESTEndpoint.' />");
			info.fD("<input name='Token'                      desc='The OAuth Access Token used to authenticate with Marketo.' required=true />");
			info.fD("<input name='QueryParamName#'            desc='Collection of query parameter names, each name must have a QueryParamValue matching it.' />");
			info.fD("<input name='QueryParamValue#'           desc='Collection of query parameter values, each value must have an QueryParamName matching it.' />");
			info.fD("<input name='RepeatElement'              desc='The path to the element that you want to use as a row that is repeated in the document.' default='/json/result/' />");
			info.fD("<input name='JSONResponsePath#'          desc='Collection of JSON Paths to be renamed, each path must have an JSONResponseAttrName matching it.' />");
			info.fD("<input name='JSONResponseAttrName#'      desc='Collection of JSON Path attribute names (the attribute name the JSONResponsePath will be output as), each attr name must have an JSONResponsePath matching it.' />");
			info.fD("<input name='colAttributeName#'          desc='Collection of column attribute name mappings, each name must have a colName matching it.' />");
			info.fD("<input name='colName#'                   desc='Collection of column names that have an attribute name mapping, each value must have an colAttributeName matching it.' />");
			info.fD("<input name='ResponseJSON'               desc='The response JSON from a previous request, skips the request, and parses this as the response.' />");
			info.fD("<input name='UseBulk'                    desc='Determines whether the bulk API should be used.' values='TRUE,FALSE' default='FALSE'  />");
			info.fD("<input name='SaveDataFile'               desc='The file and path used to save downloaded data to.'  />");
			info.fD("<input name='ParseResponse'              desc='Specifies whether to parse the response.  If the response is not parse, a \"ResponseData\" attr will be returned with the raw response data.' values='TRUE,FALSE' default='TRUE' />");
			info.fD("<output name='MoreResults'               desc='Identifies whether more results are available.' />");
			info.fD("<output name='NextPageToken'             desc='The request token to be used to retrieve the next page.' />");
			info.fD("<output name='*'                         desc='Entities may be returned with many values.' />");
			info.fD("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		public void Execute(ExecutionContext context)
		{
			this.Request = context;
			// ParseResponse passes true and UseBulk passes false as fallback arguments, matching
			// the defaults listed in Describe.
			bool parseResponse = StringSplitter.O(context.Dk("ParseResponse"), true);
			bool useBulk = StringSplitter.O(context.Dk("UseBulk"), false);
			string response = StringSplitter.Y(context.Dk("ResponseJSON"), "");
			string repeatElement = StringSplitter.Y(context.Dk("RepeatElement"), "/json/result/");
			JsonPathMap pathMap = new JsonPathMap();
			if (context.DW("JSONResponsePath") != context.DW("JSONResponseAttrName"))
			{
				throw new ConnectorException("MarketoOpsReceiveData", "You must specify an JSONResponsePath for each JSONResponseAttrName, and vice versa.");
			}
			for (int i = 0; i < context.DW("JSONResponsePath"); i++)
			{
				// A path not starting with '/' is taken relative to repeatElement: 'id' with the
				// default becomes '/json/result/id', while '/json/x' is used as given.
				if (context.BD("JSONResponsePath", i).IndexOf('/') != 0)
				{
					pathMap.n(repeatElement + context.BD("JSONResponsePath", i), context.BD("JSONResponseAttrName", i));
				}
				else
				{
					pathMap.n(context.BD("JSONResponsePath", i), context.BD("JSONResponseAttrName", i));
				}
			}
			if (context.DW("colAttributeName") != context.DW("colName"))
			{
				throw new ConnectorException("MarketoOpsReceiveData", "You must specify a colName for each colAttributeName, and vice versa.");
			}
			this.AttributeNameMap = this.BuildColumnMap(context);
			// These fixed mappings give MapRecord its requestsuccess, errorcode and errormessage
			// columns and provide the MoreResults and NextPageToken outputs.
			pathMap.n("/json/success", "RequestSuccess");
			pathMap.n("/json/nextPageToken", "NextPageToken");
			pathMap.n("/json/moreResult", "MoreResults");
			pathMap.n("/json/errors/code", "ErrorCode");
			pathMap.n("/json/errors/message", "ErrorMessage");
			this.ResultWriter = new ResponseProcessor(this.Request);
			this.ResultWriter.E(true);
			this.ResultWriter.V((IRequestHandler)this);
			this.ResultWriter.I(false);
			this.ResultWriter.K(ResponseProcessor.B);
			if (StringSplitter.uV(response))
			{
				if (context.DW("QueryParamName") != context.DW("QueryParamValue"))
				{
					throw new ConnectorException("MarketoOpsReceiveData", "You must specify a QueryParamName for each QueryParamValue, and vice versa.");
				}
				StringAccumulator url = new StringAccumulator();
				url.fD(StringSplitter.Y(context.Dk("RESTEndpoint"), ""));
				int restIndex = url.P("rest");
				// The endpoint is accepted only with restIndex at j()-4 or j()-5, matching the
				// error text that the URL should end with 'rest'. Only in that case can UseBulk
				// rebuild it as baseUrl followed by 'bulk'.
				if (restIndex == url.j() - 4 || restIndex == url.j() - 5)
				{
					if (useBulk)
					{
						string baseUrl = StringHelper.O(url, 0, restIndex);
						url.R(0);
						url.fD(baseUrl).fD("bulk");
					}
				}
				else
				{
					throw new ConnectorException("MarketoOpsReceiveData", "Invalid URL specified.  Please ensure that you the Marketo REST API Endpoint URL is properly specified (the URL should end with 'rest').");
				}
				string resource = StringSplitter.Y(context.Dk("Resource"), "");
				// A slash is added unless one is already last, then v1/ and the Resource follow; a
				// Resource with a leading slash goes through StringHelper.l(resource, 1).
				if (url.P("/") != url.j() - 1)
				{
					url.fD("/");
				}
				url.fD("v1/");
				if (resource.IndexOf('/') == 0)
				{
					url.fD(StringHelper.l(resource, 1));
				}
				else
				{
					url.fD(resource);
				}
				StringAccumulator query = new StringAccumulator();
				// Query parameters get the _method=GET& prefix and are joined with '&': names a
				// and b with values 1 and 2 give _method=GET&a=1&b=2. Names and values are written
				// as given.
				if (context.DW("QueryParamName") > 0)
				{
					query.fD("_method=GET&");
					for (int i = 0; i < context.DW("QueryParamName"); i++)
					{
						if (i > 0)
						{
							query.fD("&");
						}
						query.fD(context.BD("QueryParamName", i)).fD("=").fD(context.BD("QueryParamValue", i));
					}
				}
				this.HttpClient = new HttpRequestClient(context.DB());
				if (parseResponse)
				{
					// This instance is handed to HttpClient.P as IHttpListener only when the
					// response is parsed.
					this.HttpClient.P((IHttpListener)this);
				}
				this.HttpClient.u(url.ToString());
				this.HttpClient.K("UTF-8");
				this.HttpClient.I("application/x-www-form-urlencoded");
				// The header uses the token input, which Describe marks as required.
				this.HttpClient.X("Authorization", "Bearer " + context.Dk("token"));
				try
				{
					if (parseResponse)
					{
						// ResultWriter is given repeatElement and /json/errors as row paths before
						// the request is sent.
						ItemList<string> rowPaths = new ItemList<string>();
						rowPaths.Add(repeatElement);
						rowPaths.Add("/json/errors");
						this.ResultWriter.R(pathMap, rowPaths, true);
					}
					// With query parameters the query string goes to HttpClient.R. Without them,
					// the SaveDataFile value goes to HttpClient.b and the response is taken from
					// HttpClient.A.
					if (query.j() > 0)
					{
						this.HttpClient.R(query.ToString());
						response = this.HttpClient.b();
					}
					else
					{
						this.HttpClient.b(StringSplitter.Y(context.Dk("SaveDataFile"), ""));
						response = this.HttpClient.A();
					}
				}
				catch (ConnectorException ex)
				{
					// When StringSplitter.uV holds for HttpClient.F(), the failure is rethrown
					// with ex.d() and no error body is parsed.
					if (StringSplitter.uV(this.HttpClient.F()))
					{
						throw new ConnectorException("MarketoOpsReceiveData", ex.d());
					}
					// HasPendingResult is set before errorParser runs, so MapRecord stores rows in
					// RowSet instead of mapping them. RowSet's code and message then form the
					// exception; when RowSet is null or has no message, ex.d() and the response
					// are used instead.
					this.HasPendingResult = true;
					ResponseProcessor errorParser = new ResponseProcessor(context);
					errorParser.V((JsonPathMap)null, "/json/errors", true);
					errorParser.Y(this.HttpClient.F());
					errorParser.F();
					if (this.RowSet == null)
					{
						throw new ConnectorException("MarketoOpsReceiveData", ex.d() + ":" + StringSplitter.uX(response));
					}
					if (!StringSplitter.uV(this.RowSet.CG("message")))
					{
						throw new ConnectorException("MarketoOpsReceiveData", this.RowSet.CG("code") + ":" + this.RowSet.CG("message"));
					}
					throw new ConnectorException("MarketoOpsReceiveData", ex.d() + ":" + StringSplitter.uX(response));
				}
				// MapRecord sets LastError on a row without a true requestsuccess; it is thrown
				// only after the request has finished.
				if (this.LastError != null)
				{
					throw this.LastError;
				}
				// Unparsed mode emits a single row whose responsedata column holds the raw
				// response.
				if (!parseResponse)
				{
					context.BC("responsedata", response);
					context.DC();
					return;
				}
				if (!StringSplitter.uV(this.Request.Dk("")))
				{
					this.ResultWriter.b(response, pathMap, repeatElement, true);
					return;
				}
			}
			else
			{
				// With ResponseJSON supplied, no URL is built and the given text is parsed with
				// the same path map and repeat element.
				this.ResultWriter.b(response, pathMap, repeatElement, true);
			}
		}

		public void MapRecord(ExecutionContext context)
		{
			// During error parsing, the row is only stored in RowSet and DC is not called.
			if (this.HasPendingResult)
			{
				this.RowSet = context.DJ();
				return;
			}
			JsonResponse row = context.DJ();
			// A row whose requestsuccess is not true records LastError and emits nothing, with
			// false passed as the fallback argument.
			if (!StringSplitter.O(row.CG("requestsuccess"), false))
			{
				this.LastError = new ConnectorException("MarketoOpsReceiveData", "Marketo Request Failed - " + row.CG("errorcode") + ": " + row.CG("errormessage"));
				return;
			}
			// The attributes_name and attributes_value indices are resolved on the first row that
			// reaches here and then kept. Names are mapped, stripped of spaces and lowercased, so
			// an unmapped 'First Name' becomes 'firstname'.
			if (this.AttributeNameIndex < 0)
			{
				this.AttributeNameIndex = row.fr("attributes_name");
			}
			if (this.AttributeValueIndex < 0)
			{
				this.AttributeValueIndex = row.fr("attributes_value");
			}
			for (int i = 0; i < row.CU(this.AttributeNameIndex); i++)
			{
				String name = row.JJ(this.AttributeNameIndex, i);
				if (this.AttributeNameMap.ContainsKey(name))
				{
					name = this.AttributeNameMap.A(name);
				}
				name = name.Replace(" ", "");
				row.Jv(name.ToLower(), row.JJ(this.AttributeValueIndex, i));
			}
			context.DC();
		}

		/// <summary>
		/// -1 marks an index not yet resolved by row.fr.
		/// </summary>
		protected internal int AttributeNameIndex = -1;

		protected internal int AttributeValueIndex = -1;
	}
}
