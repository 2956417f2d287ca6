/*
 * Streams the body of an authenticated GET request into a JSON writer. Initialize builds the
 * request from the context's URL, proxy and a Bearer token and registers this object as the
 * callback. It also hands the writer the same header and item collections that AddHeader and
 * AddItem fill. OnData passes only chunks of kind 1 to a UTF-8 decoder, whose OnText output goes
 * to the writer. The other callbacks do nothing, and Finish ends the current row.
 */
using System;

namespace DataProvider.Metadata
{
	internal class HttpStreamReader : ICommand, IRequestCallback, IDataCallback, IDecoderCallback, IFieldSink
	{
		private ODataRequestContext requestContext;
		private HttpRequest request;
		private JsonWriter writer;
		private TextDecoder decoder;

		public void Initialize(ExecutionContext context) 
		{
			request = new HttpRequest(context.GetRequestUrl(), ConnectionHelper.GetProxy(context));
			request.SetAuthorization("Bearer " + context.GetValue("token"));
			requestContext = new ODataRequestContext(request);
			requestContext.SetCallback(this);
			writer = new JsonWriter(context);
			writer.SetHeaders(headers);
			writer.SetItems(items);
			writer.SetFieldSink(this);
			decoder = new TextDecoder("utf-8", this);
			requestContext.SetMethod("GET");
		}

		public void OnMessage(int code, string message) 
		{
		}

		public void OnNote(string name, int code, string note) 
		{
		}

		public void OnStatus(int code, string status) 
		{
		}

		public void OnCode(int code) 
		{
		}

		public void OnError(int code, string message) 
		{
		}

		public void OnProperty(string name, string value) 
		{
		}

		public void OnDetail(int code, string name, string detail) 
		{
		}

		public void OnFlags(string name, bool[] flags) 
		{
		}

		public void OnRecord(string name, string value, string type, string path, string source, bool flag) 
		{
		}

		public void OnReference(string name, int code, string reference) 
		{
		}

		public void OnFlag(int flag) 
		{
		}

		public void OnData(int kind, long offset, int length, byte[] data) 
		{
			if (kind == 1) 
			{
				try 
				{
					// The whole data array is decoded; any exception is caught and ignored, so
					// that chunk produces no text.
					decoder.Decode(data, 0, data.Length);
				} 
				catch (Exception)
				{
				}
			}
		}

		public void OnName(string name) 
		{
		}

		public void OnBinary(byte[] data, string name, string type, string path, bool[] flags) 
		{
		}

		public string GetLabel() {
			string type = null;
			return type;
		}

		public void OnText(char[] ch, int start, int length) {
			writer.Write(ch, start, length);
		}

		public void Finish(ExecutionContext context) {
			context.EndRow();
		}

		public void AddItem(string item) {
			items.Add(item);
		}

		public void AddHeader(string headerName, string headerValue) {
			headers.Add(headerName, headerValue);
		}

		/// <summary>
		/// Field initializers run before Initialize, so these collections exist when they are
		/// handed to the writer.
		/// </summary>
		private ColumnSet<string> items = new ColumnSet<string>();
		private HeaderCollection headers = new HeaderCollection();
	}
}
