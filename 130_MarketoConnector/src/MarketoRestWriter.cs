/*
 * Sends an INSERT, UPDATE or DELETE to the Marketo REST API and turns the JSON reply into rows or
 * an exception. Execute builds the request URL from RESTEndpoint, an optional switch to the bulk
 * service, 'v1/' and Resource, then adds the query pairs and, outside bulk mode, a JSON body from
 * BuildRequestBody. Reply rows come back through HandleResponse, which shares state with Execute.
 * Normally it records LastError, which Execute throws once the request has finished; after a
 * failed call sets HasPendingResult, it stores the row in RowSet so Execute can build the error
 * message from it.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

using System.Xml.XPath;

namespace MarketoConnector
{
	class MarketoRestWriter: MarketoConnectorBase, ActionBase, IRequestHandler
	{

		//=============================
		public String Describe()
		{
		// Builds the action's metadata: every input with its description, allowed values and
		// defaults, and a wildcard output, all inside one rsb:info block.
		StringAccumulator _ = new StringAccumulator();

      _.fD("<rsb:info                                desc='Performs an INSERT, UPDATE, or DELETE on the desired Marketo REST API object.' >");
      _.fD(MarketoConnectorBase.NamespaceDeclaration);
      _.fD(MarketoConnectorBase.ConnectionInputs);
		_.fD("<input name='RESTEndpoint'               desc='The Endpoint of the Marketo REST web service.' />");																																	
      _.fD("<input name='Resource'                   desc='The resource to retrieve from the Marketo REST web service. This value is appended to the RESTEndpoint.' />");																																	
      _.fD("<input name='Token'                      desc='The OAuth access token used to authenticate with Marketo.' required=true />");																									
      _.fD("<input name='QueryParamName#'            desc='Collection of query parameter names, each name must have a QueryParamValue matching it.' />");
      _.fD("<input name='QueryParamValue#'           desc='Collection of query parameter values, each value must have an QueryParamName matching it.' />");
      _.fD("<input name='JSONRequestPath#'           desc='Collection of JSON XPaths to be sent in the request, each xpath must have an JSONRequestValue matching it.' />");
      _.fD("<input name='JSONRequestValue#'          desc='Collection of JSON XPath values, each value must have an JSONRequestPath matching it.' />");
      _.fD("<input name='Operation'                  desc='The type of operation you wish to perform when submitting the Marketo data.' values='INSERT,UPDATE,DELETE' required=true />");
      _.fD("<input name='ErrorOnReason'              desc='Determines whether an exception will be thrown if a ReasonCode is found.' values='TRUE,FALSE' default='TRUE'  />");
      _.fD("<input name='UseBulk'                    desc='Determines whether the bulk API should be used.' values='TRUE,FALSE' default='FALSE'  />");
      _.fD("<output name='*'                         desc='Entities may be returned with many values.' />");      
      _.fD("</rsb:info>");
      
      String s = _.ToString();
      return s;
		}

		//=============================
		protected internal Boolean ErrorOnReason = true;

		//=============================
		public void Execute(ExecutionContext context)
		{
		Request = context;

      // The second arguments match the defaults declared in Describe: false for UseBulk and true
      // for ErrorOnReason.
      Boolean useBulk = StringSplitter.O(context.Dk("UseBulk"),false);
		String operation = context.Dk("Operation");
	
		ErrorOnReason = StringSplitter.O(context.Dk("ErrorOnReason"), true);
		
		//-------------------------
		JsonPathMap mappings = new JsonPathMap();
		// Each JSON path is paired with a column name; HandleResponse reads these columns back
		// under lower-case names such as requestsuccess and reasoncode to decide whether the call
		// failed.
		mappings.n("/json/success", "RequestSuccess");
		mappings.n("/json/errors/code", "ErrorCode");
		mappings.n("/json/errors/message", "ErrorMessage");
		mappings.n("/json/result/reasons/code", "ReasonCode");
		mappings.n("/json/result/reasons/message", "ReasonMessage");

		//-------------------------
		ResultWriter = new ResponseProcessor(Request);
		ResultWriter.E(true);
		ResultWriter.V(this);
		ResultWriter.I(false);
		ResultWriter.K(ResponseProcessor.B);
		
		//-------------------------
		Boolean paramsMatch = (context.DW("QueryParamName") == context.DW("QueryParamValue"));
		if( !paramsMatch )
			{
		    throw new ConnectorException("MarketoOpsReceiveData","You must specify a QueryParamName for each QueryParamValue, and vice versa.");
			}

		//-------------------------
		var endpoint = new StringAccumulator();

		endpoint.fD( StringSplitter.Y(context.Dk("RESTEndpoint"),"") );
			
		// Only two positions of 'rest' pass this check, four or five back from j(); any other
		// position raises the invalid URL error and nothing is sent.
		Int32 endpointIndex  = endpoint.P("rest");
		if( (endpointIndex == endpoint.j()-4) || (endpointIndex == endpoint.j()-5) )
			{
            // In bulk mode the endpoint is rebuilt from the part before the found 'rest' position
            // followed by 'bulk', so a base ending in '/rest' is sent to the bulk service instead.
            if( useBulk )
                {
                  String fixEndpoint = StringHelper.O(endpoint, 0, endpointIndex);
                  endpoint.R(0);
                  endpoint.fD(fixEndpoint).fD("bulk");
                }
															
			}
		else 
			{
		    throw new ConnectorException("MarketoOpsReceiveData","Invalid URL specified.  Please ensure that you the Marketo REST API Endpoint URL is properly specified (the URL should end with 'rest').");
			}

		
		String RESTResource = StringSplitter.Y(context.Dk("Resource"),"");
		
		// Adds a slash before 'v1/' unless the check finds one already at the end of the endpoint.
		if( endpoint.P("/") != endpoint.j()-1 )
			{
	        endpoint.fD(@"/");
			}

		endpoint.fD(@"v1/");
		// A leading slash on Resource is dropped, so '/leads.json' and 'leads.json' produce the
		// same URL after 'v1/'.
		if( RESTResource.IndexOf('/') == 0 )
			{
	        endpoint.fD(RESTResource.Substring(1));
			}
		else 
			{
	        endpoint.fD(RESTResource);			
			}
	
		//-------------------------
		HttpClient = new HttpRequestClient(context.DB());
		HttpClient.P(this);
		// The access token is sent as an OAuth bearer Authorization header on every request, bulk
		// or not.
		HttpClient.X("Authorization","Bearer "+context.Dk("token"));

		if( useBulk )
		{
			HttpClient.u(endpoint.ToString());
			
			for (Int32 index = 0; index < context.DW("QueryParamName"); index++)
				{
				// A pair named 'file' in any letter case goes through a separate call under the
				// fixed name 'file'; every other pair keeps its own name and value.
				if( context.BD("QueryParamName",index).ToLower().Equals("file") ) 
					{
					HttpClient.m("file", context.BD("QueryParamValue",index));					
					}
				else
					{
					HttpClient.S(context.BD("QueryParamName",index), context.BD("QueryParamValue",index));
					}
				}
						
		}
		else
		
		{
		//!!! workaround for necessary use of POST for DELETE:
		
			endpoint.fD("?");
			if( StringHelper.h(operation, "DELETE") ) 
				{
				endpoint.fD("_method=DELETE&");
				}

			// An '&' is written only between pairs, so the first pair follows '?' or the DELETE
			// marker's trailing '&' directly; for example, DELETE with one pair id=5 gives
			// '?_method=DELETE&id=5'.
			for (Int32 index = 0; index < context.DW("QueryParamName"); index++)
				{
				if( index > 0 ) 
					{
					endpoint.fD("&");						
					}
			
				endpoint.fD(context.BD("QueryParamName",index)).fD("=").fD(context.BD("QueryParamValue",index));
				}
				
		HttpClient.u(endpoint.ToString());

		HttpClient.K("UTF-8");
		HttpClient.I("application/json");
		}
		
		// Rows are taken from both the result list and the errors list, so failure details reach
		// HandleResponse as well.
		ItemList<String> resultPaths = new ItemList<String>();
		resultPaths.Add("/json/result");
		resultPaths.Add("/json/errors");

		//-------------------------

		ResultWriter.R(mappings, resultPaths, true);

		//-------------------------
		// MAKE REQUEST

		String response;
		try 
			{
      		// Only the non-bulk request carries a JSON body, built from the JSONRequestPath and
      		// JSONRequestValue pairs.
      		if( useBulk )
      			{
      			response = HttpClient.P();
				}
      		else
      			{
				HttpClient.R(BuildRequestBody());			
				response = HttpClient.b();
				}				
			}
		catch(ConnectorException ex)
			{
			// The first branch rethrows with only the original message; the second sets
			// HasPendingResult so HandleResponse stores the parsed error row in RowSet instead of
			// checking success.
			if ( StringSplitter.uV(HttpClient.F()) )
				{
				throw new ConnectorException("MarketoOpsReceiveData", ex.d());
				}
			else
				{
				HasPendingResult = true;

				ResponseProcessor errorProcessor = new ResponseProcessor(context);
				errorProcessor.V(null,"/json/errors",true);

				errorProcessor.Y(HttpClient.F());
				errorProcessor.F();

				// If no error row arrived, the original message and the response text are reported
				// together.
				if( RowSet == null )
					{
						throw new ConnectorException("MarketoOpsReceiveData", ex.d() + ":" + StringSplitter.uX(HttpClient.F()));
					}
				
				if( !StringSplitter.uV(RowSet.CG("message")) )
					{
					throw new ConnectorException("MarketoOpsReceiveData", RowSet.CG("code") + ":" + RowSet.CG("message"));					
					}

				throw new ConnectorException("MarketoOpsReceiveData", ex.d() + ":" + StringSplitter.uX(HttpClient.F()));
				}
			}

		// HandleResponse runs while the reply is processed and only records the error, so it is
		// thrown here after processing ends.
		if( LastError != null )
			{
			throw LastError;
			}
		
		//--------------------
		if( !StringSplitter.uV(Request.Dk("")) )
			{
			ResultWriter.N(response,mappings,resultPaths,true);
			}

		}
		
		//=============================
		private String BuildRequestBody()
		{
		JsonBodyBuilder _ = new JsonBodyBuilder();
		
		// Paths and values are paired by index; each pair is passed with an empty-string fallback
		// for a missing entry.
		Boolean pathsMatch = (Request.DW("JSONRequestPath") == Request.DW("JSONRequestValue"));
		if( !pathsMatch )
			{
		    throw new ConnectorException("MarketoOpsSendData","You must specify an JSONRequestPath for each JSONRequestValue, and vice versa.");
			}
		
		for (Int32 index = 0; index < Request.DW("JSONRequestPath"); index++)
			{
			_.d(StringSplitter.Y(Request.BD("JSONRequestPath", index),""), StringSplitter.Y(Request.BD("JSONRequestValue",index),""), JsonValueKind.cnm);
			}
		String s = _.ToString();

		return s;
		}
		
		//------------------------		
		public void HandleResponse(ExecutionContext context)
		{
		// A false requestsuccess takes precedence; a reason code fails the call only when
		// ErrorOnReason is true, otherwise the row is passed on.
		if( HasPendingResult )
			{
			RowSet = context.DJ();
			}
		else		
			{
			JsonResponse _ = context.DJ();
			Boolean success = StringSplitter.O(_.CG("requestsuccess"), false);
			
			if( ! success )
				{
				LastError = new ConnectorException("MarketoOpsReceiveData", "Marketo Request Failed - " + _.CG("errorcode")+ ": " + _.CG("errormessage"));
				}
			else if (ErrorOnReason && !StringSplitter.uV(_.CG("reasoncode")))
				{
				LastError = new ConnectorException("MarketoOpsReceiveData", "Marketo Request Failed - " + _.CG("reasoncode")+ ": " + _.CG("reasonmessage"));
				}
			else
				{
				context.DC();
				}
			}
		} 
		
	}
		
	
}
