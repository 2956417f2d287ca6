using System;
using Compression;

namespace Compression {
	// // // // // // // // // // // // // // // // // //
	// 
	//   Provider class used by the HttpPost operation.
	// 
	// // // // // // // // // // // // // // // // // //
	internal class HttpPostConnector : Yk, IRequestPart {

		// // // // // // // // // // // // // // // // // //
		// 
		//   Build up a string containing all the various
		//   inputs and outputs for this action.
		// 
		// // // // // // // // // // // // // // // // // //
		public string GetSchemaXml() {
			string schema = 
			"<rsb:info desc='Post data to a URL using the HTTP post method.'>" + 
			HttpSupport.SchemaXml + 
			HttpSupport.AuthInputsXml + 
			HttpSupport.OAuthInputsXml + 
			"<input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' />" + 
			HttpSupport.ParamInputsXml + 
			"<input name=url                 desc='The destination URL. It is required. Default is empty'/><input name=postdata            desc='Data to include in the post. Use file:// followed by a file path to post the contents of a file. Default is empty' /><input name=contenttype         desc='The content type for the post. Default is application/x-www-form-urlencoded' /><input name=formencoding        desc='When encoding paramname# and paramvalue#, the format to use. Valid values are URLENCODED and FORMDATA. Default is URLENCODED' /><input name=method              desc='The HTTP Method. Valid values are POST,PUT, and PATCH. Default is POST' /></rsb:info>";
			
			return schema;
		}
		
		// // // // // // // // // // // // // // // // // //
		// 
		//   Validate connection properties.
		// 
		// // // // // // // // // // // // // // // // // //
		public void Execute(IRequestContext context) {
			// A method for which Ts holds is accepted here and resolved in ExecuteRequest. Any
			// other value that HV does not match to PUT, PATCH or POST stops the call before any
			// network work.
			bool valid = StringUtil.Ts(context.xx("method")) ||
			StringUtil.HV(context.xx("method"), "PUT") ||
			StringUtil.HV(context.xx("method"), "PATCH") ||
			StringUtil.HV(context.xx("method"), "POST");
			if (!valid)
				throw new BatchException("method should be set to one of these values: PUT, PATCH, POST");
			
			valid = StringUtil.Ts(context.xx("formencoding")) ||
			StringUtil.HV(context.xx("formencoding"), "URLENCODED") ||
			StringUtil.HV(context.xx("formencoding"), "FORMDATA");
			if (!valid)
				throw new BatchException("formencoding should be set to one of these values: URLENCODED, FORMDATA");
			
			HttpSupport.ValidateInputs(context);
			
			e(context);
		}
		
		
		// // // // // // // // // // // // // // // // // //
		// 
		//   Run the HttpPost request.
		// 
		// // // // // // // // // // // // // // // // // //
		//   IRequestContext context;   Runtime parameters
		// 
		// // // // // // // // // // // // // // // // // //
		protected override void ExecuteRequest(IRequestContext context) {
			string method = context.xx("method");
			
			// When Ts holds for method, a putdata for which Ts does not hold selects PUT and
			// anything else selects POST. For example, an empty method with putdata "x" gives PUT.
			bool skip = !StringUtil.Ts(method);
			if (!skip) {
				skip = StringUtil.Ts(context.xx("putdata"));
				if (!skip)
					method = "PUT";
				else
					method = "POST";
			}
				
			skip = !StringUtil.Hm(method, "POST") || !StringUtil.B();
			if (!skip) {
				StringUtil.kT(context, null);
			}
				
			// set the global input data
			W = context;
				
			// set the connection parameters
			BatchResponse settings = HttpSupport.CreateRequestParams(context);
			bool noThrowRedirects = HttpSupport.ApplyRedirectPolicy(settings);
				
			// set the request parameters
			HttpRequest request = HttpSupport.CreateConnection(context, settings);
			
			ContentKind response = new ContentKind(request);
			
			// prep the request postdata
			string postData = context.xx("postdata");
			// postdata takes precedence, and putdata is read only when Ts holds for postdata.
			skip = !StringUtil.Ts(postData);
			if (!skip) {
				postData = context.xx("putdata");
			}
				
			string contentType = context.xx("contenttype");
			string oauthVersion = context.xx("version");
			DecimalBuilder body = new DecimalBuilder();
			skip = !StringUtil.Ts(postData);
			if (!skip) {
				// The pairs are used only when Ts holds for postData after the putdata fallback
				// and xE gives a positive count for paramname. The paramname and paramvalue counts
				// must be equal, so two names with one value throw.
				skip = context.xE("paramname") <= 0;
				if (!skip) {
					int nameCount = context.xE("paramname");
					int valueCount = context.xE("paramvalue");
					skip = nameCount == valueCount;
					if (!skip)
						throw new BatchException("Mismatch between the paramname and paramvalue parameters.");

					bool formData = StringUtil.HV(context.xx("formencoding"), "FORMDATA");
					skip = !formData;
					if (!skip) {
						// FORMDATA switches the request to multipart. Each pair then goes onto the
						// response object as a file part or a field rather than into the text
						// body, which is why the loop continues without touching body.
						request.VW("MULTIPARTFORMDATA");
					}

					for (int index = 0; index < nameCount; index++) {
						
						string paramName = context.UZ("paramname", index);
						string paramValue = context.UZ("paramvalue", index);
						
						skip = !formData;
						if (!skip) {
							skip = !paramValue.StartsWith("file:///");
							if (!skip) {
								try {
									response.T(paramName, StringUtil.u(new StreamReader2(StringHelper2.l(paramValue, "file:///".Length))));
								}
								catch (System.Exception) {
									throw new BatchException("Unable to open the file.");
								}
							}
							else {
								response.i(paramName, paramValue);
							}
							continue;
						}
							
						// URL-encoded pairs cannot reference files, so such a value stops the
						// whole request.
						skip = !paramValue.StartsWith("file:///");
						if (!skip) {
							throw new BatchException("file:///filename is only supported for FORMDATA formencoding (URLENCODED,FORMDATA).");
						}
						
						// Pairs are joined with '&' from the second one on, giving for example
						// "a=1&b=2". Values go through TH under OAuth 1.0 and through TP
						// otherwise.
						skip = index <= 0;
						if (!skip)
							body.dt("&");
						
						body.dt(paramName);
						body.dt("=");
						
						skip = StringUtil.Ts(oauthVersion) || 
						!oauthVersion.Equals("1.0");
						if (!skip)
							body.dt(StringUtil.TH(paramValue));
						else
							body.dt(StringUtil.TP(paramValue));
					}
				}
			}
				
			else {
				skip = !postData.StartsWith("file://");
				if (!skip) {
					skip = !StringUtil.Ts(contentType);
					if (!skip)
						contentType = GetContentType(StringHelper2.l(postData, 7));
					
					body.dt(postData);
				}
				else {
					// When Ts holds for contenttype, a method that Hm matches to POST gets
					// application/x-www-form-urlencoded and PUT or PATCH get text/html. Only the
					// form type leads to TH or TP encoding of the data.
					skip = !StringUtil.Ts(contentType);
					if (!skip) {
						skip = !StringUtil.Hm(method, "POST");
						if (!skip)
							contentType = "application/x-www-form-urlencoded";
						else
							contentType = "text/html";
					}
					skip = !contentType.Equals("application/x-www-form-urlencoded");
					if (!skip) {
						skip = StringUtil.Ts(oauthVersion) || 
						!oauthVersion.Equals("1.0");
						if (!skip)
							body.dt(
							StringUtil.TH(postData));
						else
							body.dt(
							StringUtil.TP(postData));
					}
					else
						body.dt(postData);
				}
			}

			// The body text is handed to the response only when body.j() is positive.
			skip = body.j() <= 0;
			if (!skip)
				response.P(body.ToString());

			// // // // // //
			//   Set OAuth Authorization Header for original post request.
			skip = StringUtil.Ts(oauthVersion) || 
			(!oauthVersion.Equals("1.0") &&
			!oauthVersion.Equals("2.0"));
			// The Authorization header is computed after the body is attached and the content type
			// is settled, and before request.Vn and the send. The session receives the content
			// type and, for a non-empty body, response.m.
			if (!skip) {
				// Get connection information from 
				// ConnectionSettings and RequestSettings
				AuthSession session = AuthSession.ri(context);
				session.vP(contentType);
				skip = body.j() <= 0;
				if (!skip)
					session.vv(response.m());
				request.f("Authorization", AuthTokenHelper.f(session, method, request.nx()));
			}

			request.Vn(contentType);
			
			string content = "";
			try {
				
				content = new HttpSender().j(response, method);
				
			} catch (CodedException) {
				// When a redirect failure is swallowed, content keeps its initial empty string, so
				// the content and rss:guid outputs describe an empty body.
				bool ignore = noThrowRedirects && HttpSupport.IsRedirectStatus(response);
				skip = ignore;
				if (!skip)
					throw;
				
			} finally {
				response.k();
			}
			
			context.pO("statuscode", response.T());
			context.pO("rss:guid", HttpSupport.EncodeAsciiBase64(content));
			skip = response.L().Equals("") || response.j().Equals("");
			if (!skip) {
				context.pO("ssl:issuer", response.L());
				context.pO("ssl:subject", response.j());
			}
				
			ColumnSchema cookies = response.i();
			ColumnSchema headers = response.u();
			HttpSupport.WriteCookies(context, cookies);
			HttpSupport.WriteHeaders(context, headers);
			context.pO("content", content);
			
			context.pq(method + " to " + context.xx("url"), content);
		} // end of function ExecuteRequest()
		
		/// <summary>
		/// Maps ".txt", ".xml", ".jpg" or ".jpeg", ".png" and ".json" to their MIME types by exact
		/// comparison with the extension produced by the StringUtil chain. Every other extension
		/// gives application/octet-stream.
		/// </summary>
		private static string GetContentType(string path) {
			string extension = StringUtil.Px(StringUtil.Hn(StringUtil.D(path), ""));
			string contentType;
			bool other = !extension.Equals(".txt");
			if (!other) {
				contentType = "text/plain";
			}
			else {
				other = !extension.Equals(".xml");
				if (!other) {
					contentType = "application/xml";
				}
				else {
					other = !extension.Equals(".jpg") && 
					!extension.Equals(".jpeg");
					if (!other) {
						contentType = "image/jpeg";
					}
					else {
						other = !extension.Equals(".png");
						if (!other) {
							contentType = "image/png";
						}
						else {
							other = !extension.Equals(".json");
							if (!other) {
								contentType = "application/json";
							}
							else {
								contentType = "application/octet-stream";
							}
						}
					}
				}
			}
				
			return contentType;
		}
		
	} // end of class HttpPostConnector
}
