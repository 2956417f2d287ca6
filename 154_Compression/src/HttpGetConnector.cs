/*
 * Performs an HTTP GET described by the request inputs and writes the status code, content,
 * cookies, headers and certificate issuer and subject back to the context. Execute checks the
 * inputs through HttpSupport.ValidateInputs before handing off to the inherited e. ExecuteRequest
 * builds the merged settings, applies the NOTHROW redirect rule, builds the request and adds an
 * OAuth Authorization header when asked. It then sends the request and publishes the outputs
 * through the HttpSupport helpers.
 */
using System;
using Compression;

namespace Compression {
	// // // // // // // // // // // // // // // // // //
	// 
	//   Provider class used by the HttpGet operation.
	// 
	// // // // // // // // // // // // // // // // // //
	internal class HttpGetConnector : Yk, IRequestPart {
		
		/// <summary>
		/// Both fields are replaced by the response's cookie and header collections on each run of
		/// ExecuteRequest, so the empty starting instances are seen only before the first run.
		/// </summary>
		private ColumnSchema Cookies = new ColumnSchema();
		private ColumnSchema Headers = new ColumnSchema();
		
		
		// // // // // // // // // // // // // // // // // //
		// 
		//   Build up a string containing all the various
		//   inputs and outputs for this action.
		// 
		// // // // // // // // // // // // // // // // // //
		public string GetSchemaXml() {
			string schema = 
			"<rsb:info desc='Get a document from the Web using the HTTP get method.'>" + 
			HttpSupport.SchemaXml + 
			HttpSupport.AuthInputsXml + 
			HttpSupport.OAuthInputsXml + 
			"<input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' /><input name=url                 desc='The URL to retrieve. It is required. Default is empty'/><input name=ifmodifiedsince     desc='The if-modified-since date and time to use as a filter for the results retrieved (for example: Sat, 25 Feb 2006 04:11:47 GMT)' /><input name=localfile           desc='If specified, the results of the get will be written to this file' /></rsb:info>";
			return schema;
		}

		// // // // // // // // // // // // // // // // // //
		// 
		//   Validate connection properties.
		// 
		// // // // // // // // // // // // // // // // // //
		public void Execute(IRequestContext context) {
			HttpSupport.ValidateInputs(context);
			
			e(context);
		}
		
		
		// // // // // // // // // // // // // // // // // //
		// 
		//   Run the HttpGet request.
		// 
		// // // // // // // // // // // // // // // // // //
		//   IRequestContext context;   Runtime parameters
		// 
		// // // // // // // // // // // // // // // // // //
		protected override void ExecuteRequest(IRequestContext context) {
			bool skip = !StringUtil.B();
			if (!skip)
				StringUtil.kT(context, new string[] {"localfile"});
			
			// set the global input data
			W = context;
				
			// set the connection parameters
			BatchResponse settings = HttpSupport.CreateRequestParams(context);
			bool noThrowRedirects = HttpSupport.ApplyRedirectPolicy(settings);
			// set the request parameters
			HttpRequest request = HttpSupport.CreateConnection(context, settings);
			
			bool base64Response = StringUtil.HL(context.xx("Base64EncodeResponse"), false);
				
			string oauthVersion = context.xx("version");
			// string.Equals is an exact, case-sensitive match, so only the literal "1.0" or "2.0"
			// adds the Authorization header. Empty, "Disabled" or any other value sends the
			// request without it.
			skip = StringUtil.Ts(oauthVersion) || 
			(!oauthVersion.Equals("1.0") && 
			!oauthVersion.Equals("2.0"));
			if (!skip) {
				// // // // // //
				//   Set OAuth Authorization Header for original get request.
				AuthSession session = AuthSession.ri(context);
				request.f("Authorization", AuthTokenHelper.f(session, "GET", request.nx()));
			}
			
			// do the request
			string localFile = context.xx("localfile");
			skip = StringUtil.Ts(localFile);
			// When Ts does not hold for localfile, the path goes through context.xM to request.@do
			// before the send.
			if (!skip) {
				request.@do(context.xM(localFile));
			}
			
			ContentKind response = new ContentKind(request);
			HttpSender sender = new HttpSender();
			try {
				
				sender.o(response, "GET");
				
			} catch (CodedException) {
				// A failed send is swallowed only when followredirects was NOTHROW and the status
				// is 300 to 399. response.k in the finally block runs on both paths.
				bool ignore = noThrowRedirects && HttpSupport.IsRedirectStatus(response);
				skip = ignore;
				if (!skip)
					throw;
				
			} finally {
				response.k();
			}
			
			Cookies = response.i();
			Headers = response.u();
				
			string content = null;
			skip = !base64Response;
			if (!skip)
				content = StringUtil.Ti(sender.Q());
			else
				content = sender.t();

			context.pO("statuscode", response.T());
			context.pO("rss:guid", HttpSupport.EncodeAsciiBase64(content));
			// Issuer and subject are written only when both are non-empty; a single empty value
			// suppresses both outputs.
			skip = response.L().Equals("") || response.j().Equals("");
			if (!skip) {
				context.pO("ssl:issuer", response.L());
				context.pO("ssl:subject", response.j());
			}
			HttpSupport.WriteCookies(context, Cookies);
			HttpSupport.WriteHeaders(context, Headers);
			context.pO("content", content);
			
			context.pq("Get " + context.xx("url"), content);
		} // end of function ExecuteRequest()
		
		
	} // end of class HttpGetConnector
	
}
