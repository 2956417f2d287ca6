/*
 * Performs an HTTP GET through a ResourceStream and acts as its response sink. Status callbacks
 * record the HTTP code, body data is buffered and forwarded to ResultWriter, and a nonzero status
 * from OnStatus becomes the pending Error. Subclasses must assign ResultWriter and fill
 * ResponsePaths before calling Send. After the stream finishes, a captured Error is turned into an
 * exception, preferring a message taken from the buffered body when the body starts with an error
 * code prefix.
 */
using System;

namespace NetSuiteConnector {
	class GetRequestBase : RequestBase, IRecordHandler, IResponseSink, IXmlSink {
		public string GetLabel() {
			string label = "";
			return label;
		} // method.

		public void Execute(ConfigSource source) {
			Send(source);
		} // method.	       

		protected internal virtual void Send(ConfigSource source) {
			
			config = source;
			ServiceProxy proxy = new ServiceProxy(source.GetProperties(), TypeMapper.GetSettings(source));
			proxy.SetTimeoutMessages(ProviderConstants2.TimeoutMessages);
			// ResultWriter must already be set by a subclass. It is flushed and closed in the
			// finally block even when the request fails.
			ResultWriter.SetPaths(ResponsePaths);
			
			AddOAuthHeader(source, proxy);

			ResourceStream stream = new ResourceStream(proxy);
			stream.SetResponseSink(this);

			// Exceptions are captured in Error instead of propagating, so the writer and the
			// stream are closed before the error is reported.
			try {
				stream.Execute("GET");
			} catch (Exception ex) {
				Error = ex;
			} finally {
				ResultWriter.Flush();
				ResultWriter.Close();
				stream.Close();
			}

			if (Error != null) {
				string text = responseBuffer.GetText();
				string message = null;
				// Only a body starting with "error code:" is inspected. The offset 14 is the
				// length of "error message:", so for "error code:500 error message:{...}" the JSON
				// object after the colon is read for /json/message and /json/name.
				if (text.IndexOf("error code:") == 0) {
					if (text.IndexOf("error message:{") > -1) {
						// Parsing failures are swallowed, which leaves message null so the
						// original Error is used instead.
						try
						{
							ItemList2<string> messagePaths = new ItemList2<string>();
							ItemList2<string> namePaths = new ItemList2<string>();
							messagePaths.Add("/json/message");
							namePaths.Add("/json/name");
							message = JsonErrorReader.GetErrorMessage(TextSlicer.SubstringFrom(text, (text.IndexOf("error message:") + 14)), "json", "500", StringUtil.GetMessage(Error), messagePaths, namePaths, null);
						}
						catch(Exception)
						{}
					} else if (text.IndexOf("error message:") > -1) {
						// In the plain-text form, everything after "error message:" becomes the
						// message.
						message = TextSlicer.SubstringFrom(text, (text.IndexOf("error message:") + 14));
					}
				}
				// An HTTP status error keeps its code and details but takes the message found in
				// the body.
				if ((Error is HttpStatusException) && (message != null)) {
					// An error message was found in the response.
					HttpStatusException httpError = new HttpStatusException(message);
					httpError.SetCode(((HttpStatusException)Error).GetCode());
					httpError.SetDetails(((HttpStatusException)Error).GetDetails());
					throw httpError;
				}
				// Throw appropriate exception.
				if (message != null) {
					// A message found in the body is paired with the last status code seen. With
					// no message, a ConnectorException2 is rethrown unchanged and any other error
					// is wrapped.
					throw new ConnectorException2(statusCode + "", message);
				} else if (Error is ConnectorException2) {
					throw (ConnectorException2)Error;
				}
				
				throw new ConnectorException(Error);
			}
		}

		public void OnHeader(int code, string value) {}

		public void OnStatus(int code, string message) {
			// Only the first nonzero status is kept; a later one never overwrites an existing
			// Error.
			if ((Error == null) && (code != 0)) {
	            Error = new ConnectorException2(code+"", message);
	        }
		}
	         
		public void OnStart(int code, string name, string value) {}

		public void OnFlags(string name, bool[] flags) {}

		public void OnElement(string name, string prefix, string uri, string localName, string value,
	                 bool empty) {}
		
		public void OnStatusCode(string version, int code, string description) {
	        statusCode = code;
	    }
	    
		public void OnData(int kind, long offset, int length, byte[] data) {
	        // Only data of kind 1 is handled, and nothing more is collected once Error is set. The
	        // writer is given the text of the whole buffer so far, not just this chunk.
	        if ((kind == 1) && (Error == null)) {
		        try {
					responseBuffer.Append(data);
					// Bodies of 400 and 403 replies stay in the buffer for error message
					// extraction but are not written as results.
					if ((statusCode != 400) && (statusCode != 403)) {
						ResultWriter.Write(responseBuffer.GetText());
					}
		        } catch (Exception ex) {
					Error = ex;
		        }
	        }
		}

		// Member variables.
		public Exception Error = null;
		ByteBuffer responseBuffer = new ByteBuffer();
		/// <summary>
		/// Starts at 200 and is replaced by OnStatusCode. It becomes the code of the
		/// ConnectorException2 built from a body message.
		/// </summary>
		int statusCode = 200;
		protected internal SearchDefinition ResultWriter = null;
		protected internal ItemList<string> ResponsePaths = new ItemList<string>();
		// End of member variables.
	} // class.
} // namespace.
