/*
 * Sends one HTTP request described by context values and feeds the JSON response into a parser as
 * it arrives. Execute sets up the connection, authorization and headers, then builds a parser
 * before sending GET, POST, DELETE or PATCH. The parameterless constructor gets a buffered,
 * flattening parser; the row-source constructor gets a streaming parser with repeat paths. The
 * connection calls back OnHeader with the content type and OnChunk with body bytes. Chunk errors
 * are stored and raised after the connection closes, HTTP failures go through HandleError, and
 * parsers are finished only when neither raised.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ConnectionProperties
{
	using SecurityProtocolType = System.Net.SecurityProtocolType;
    using XmlWriter = System.Xml.XmlWriter;
	
	/* Generic request/response handling for an arbitrary endpoint */
	/// <summary>
	/// Handle Http
	/// </summary>
	internal class RequestExecutor : CallDefinition, IHttpListener, IHttpCallbacks
	{
		public readonly string JsonContentType = "application/json";
        public readonly string ResourceItemContentType = "application/vnd.oracle.adf.resourceitem+json";
		
		private JsonResponseParser jsonParser = null;
		private HttpConnection http = null;
		private JsonStreamParser streamParser;
		/// <summary>
		/// Set by OnChunk so a parser failure does not escape mid-stream; Execute raises it after
		/// closing.
		/// </summary>
		private System.Exception callbackError = null;
		private StringBuffer chunk = new StringBuffer();
		/// <summary>
		/// Keeps the start of the body, about 1 KB, for error messages.
		/// </summary>
		private StringBuffer responseText = new StringBuffer();
		private IRowSource rowSource;
		/// <summary>
		/// True only for the parameterless constructor; it picks the parser used for the whole run.
		/// </summary>
		private bool buffered = false;
        private ContextHandle currentContext;

		public RequestExecutor(IRowSource source)
		{
			rowSource = source;
		}
		
		public RequestExecutor()
		{
			buffered = true;
		}
		
		public void Execute(ContextHandle context)
		{
            currentContext = context;
			HttpRequestSettings settings = new HttpRequestSettings(context.GetSession(), TypeMapper.GetHttpSettings(context));
            http = new HttpConnection(settings);
			// The listener must be set before sending so headers and chunks reach the parser.
			http.SetListener(this);
			settings.SetAccept(JsonContentType);
			
			// HTTP Basic authorization from username:password, Base64-encoded.
			settings.SetAuthorization("Basic " + PropertyNameValidator.ToBase64(context.GetValue("username") + ":" + context.GetValue("password")));
			settings.SetCharset("Charset=utf-8");
			settings.SetUserAgent("EvdeFen Data Provider Engine");
			
			String type = context.GetValue("requesttype");
			
			http.SetBody(context.GetValue("postdata"));

            if (buffered)
            {
                jsonParser = new JsonResponseParser(context);
				jsonParser.SetBuffered(true);
				jsonParser.SetFlatten(true);
				// The repeat element comes from repeatElementXpath and the mapped columns from
				// BuildElementMap.
				jsonParser.Configure(BuildElementMap(context), context.GetValue("repeatElementXpath"), true);
            }
            else
            {
                streamParser = new JsonStreamParser(context);
                streamParser.SetStrictMode(false);
                if (PropertyNameValidator.ToBool(context.GetValue("setPushRepeatNameElementMap"), false))
                {
                    PropertyMap arrayIdentityMap = new PropertyMap();
                    arrayIdentityMap.Add("/json/Resources/*", "apitablename");
                    streamParser.SetRepeatNameMap(arrayIdentityMap);
                }
                if (rowSource != null) {
					streamParser.SetRowSource(rowSource);
				}
				streamParser.SetElementMap(BuildElementMap(context));

				// Sub-repeat paths go first, in index order, then the main repeat path.
				int repeatCount = context.GetCount("subrepeatelement");
				ItemList2<string> repeaters = new ItemList2<string>();
				if (repeatCount > 0)
				{
					for(int i = 0; i < repeatCount; i++)
					{
						repeaters.Add(context.GetValueAt("subrepeatelement", i));						
					}
				}
				
				repeaters.Add(context.GetValue("repeatElementXpath"));
				streamParser.SetRepeatPaths(repeaters);
            }
			
			try
			{
				// POST uses the context's content-type when one is given, otherwise the
				// resource-item type. Any other request type sends nothing.
				if (type.Equals("GET"))
				{
					settings.SetContentType(JsonContentType);
					http.Get();
				}
				else if (type.Equals("POST"))
				{
                    if (!PropertyNameValidator.IsNullOrEmpty(context.GetValue("content-type")))
                    {
                        settings.SetContentType(context.GetValue("content-type"));
                    }
                    else 
                    {
                        settings.SetContentType(ResourceItemContentType);
                    }
                    http.Post();
				}
                else if (type.Equals("DELETE"))
				{
					settings.SetContentType(JsonContentType);
					http.Delete(); 
				}
                else if (type.Equals("PATCH"))
				{
					settings.SetContentType(ResourceItemContentType);
					http.Patch();
				}
			}
			catch (QueueException e)
			{
				// Retryable errors pass straight up; others are mapped using the captured body.
				if (e is RetryableException)
				{
					throw;
				}

				string message = responseText.GetString();
				HandleError(e, message);
			}
			finally
			{
				// Closed whether or not the request failed.
				http.Close();
			}
			
			// Stored ClientException errors are dropped. Other callback errors are rethrown,
			// wrapped as 500 unless they are already queue errors.
			if (callbackError != null && !(callbackError is ClientException))
			{
                //allow exceptions raised by the callbacks to cascade up
                if (callbackError is QueueException)
                {
                    throw (QueueException)callbackError;
                }
                throw new QueueException("500", PropertyNameValidator.GetMessage(callbackError));
			}
			
			if (buffered)
			{
				jsonParser.Finish();
			}
			else
			{
				streamParser.Finish();
			}
		}

		/// <summary>
		/// A failed status with a response body throws that body, with the status as the code.
		/// Otherwise, given an error, 404 becomes not-found and 500 becomes retryable. A 403 is
		/// ignored for the list-fields operation, and the rest are rethrown or wrapped with the
		/// status code. With no error it simply returns.
		/// </summary>
		public void HandleError(System.Exception error, string message)
		{
			if (!(IsSuccessStatus(http.GetStatusCode()) || PropertyNameValidator.IsNullOrEmpty(message)))
			{
				throw new QueueException(PropertyNameValidator.ToText(http.GetStatusCode()), message);
			}
			
			if (error != null)
			{
				if (http.GetStatusCode() == 404)
				{
					throw new ResourceNotFoundException("The resource was not found");
				}
				else if (http.GetStatusCode() == 500)
				{
					throw new RetryableException(PropertyNameValidator.GetMessage(error));
				}
                else if (http.GetStatusCode() == 403) {
					//403 errors are suppressed for the list-fields operation.
					if (PropertyNameValidator.EqualsIgnoreCase(currentContext.GetItem().GetAttribute("_op"), "oraclesalescloudadoListFields"))
					{
						return;
					}
				}

                if (error is QueueException)
                {
                    throw (QueueException)error;
                }
                
                throw new QueueException(PropertyNameValidator.ToText(http.GetStatusCode()), PropertyNameValidator.GetMessage(error));
			}
		}
		
		/**
		 * Provide the mappings for the stream repeat element and the columns we want to pull off it.
		 */
		private PropertyMap BuildElementMap(ContextHandle context)
		{
			PropertyMap u = new PropertyMap();
			u.Add("/json/hasMore", "hasmore");
			u.Add("/json/count", "count");
			u.Add("/json/offset", "offset");
			for (int i = 0; i < context.GetCount("elementmappath"); i++)
			{
				u.Add(context.GetValueAt("elementmappath", i), context.GetValueAt("elementmapname", i));
			}

			return u;
		}
		
		/// <summary>
		/// Counts 200, 201, 204 and 304 as success.
		/// </summary>
		private bool IsSuccessStatus(int status)
		{
			if (status == 200 || status == 201 || status == 204 || status == 304)
			{
				return true;
			}

			return false;
		}

		public string BuildInfoXml()
		{
			string s = "";
			return s;
		}

		public void OnMessage(int code, string message)
		{

		}

		public void OnWarning(string message, int code, string source)
		{

		}

		public void OnStatus(int code, string message)
		{

		}

		public void OnProgress(int percent)
		{
            
		}

		public void OnNotice(int code, string message)
		{

		}

		/// <summary>
		/// Passes the response Content-Type to whichever parser this run uses.
		/// </summary>
		public void OnHeader(string name, string value)
		{
			if (PropertyNameValidator.EqualsIgnoreCase(name, "Content-Type"))
			{
				if (buffered)
				{
					jsonParser.SetContentType(value);
				}
				else
				{
					streamParser.SetContentType(value);
				}
			}
		}

		public void OnDetail(int code, string name, string value)
		{

		}

		public void OnFlags(string name, bool[] flags)
		{

		}

		public void OnTable(string catalog, string schema, string table, string type, string description, bool flag)
		{

		}

		public void OnBlock(byte[] data, string name, string path, string type, bool[] flags)
		{

		}

		public void OnText(string text)
		{

		}

		public void OnCount(int count)
		{

		}

		public void OnItem(string name, int index, string value)
		{

		}

		/// <summary>
		/// Handles kind 1 chunks only. Text is appended to responseText while it holds fewer than
		/// 1024 characters, so the last append can pass that size; the text is then written to the
		/// parser.
		/// </summary>
		public void OnChunk(int kind, long position, int length, byte[] data)
		{
			if (kind == 1)
			{
				try
				{
					chunk.SetBytes(data);
					if (responseText.GetLength() < 1024)
					{
						responseText.Append(chunk);
					}
                    
					if (buffered)
					{
						jsonParser.Write(chunk.GetString());
					}
					else
					{
						streamParser.Write(chunk.GetString());
					}
				}
				catch (System.Exception ex)
				{
					callbackError = ex;
				}
			}
		}
	}
}
