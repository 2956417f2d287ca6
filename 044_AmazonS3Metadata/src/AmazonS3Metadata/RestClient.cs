/*
 * Sends signed HTTP requests, each on a new connection stored in a field. As a result, response
 * headers, Flush and CloseConnection always refer to the most recent request.
 */
namespace AmazonS3Metadata
{
	internal sealed class RestClient
	{

		private HttpConnection connection = null;
		public string Send(IPropertyBag properties, string url, string account, string method, HeaderCollection headers)
		{
			string result = this.SendWithBody(properties, url, account, method, headers, null);
			return result;
		}
		public string SendWithBody(IPropertyBag properties, string url, string account, string method, HeaderCollection headers, byte[] body)
		{
			// The signed request carries the body length, or -1 when there is no body. The
			// connection is closed in finally even when reading fails, but it stays referenced for
			// LastResponseHeaders.
			RequestMessage message = RequestSigner.CreateRequest(properties, url, account, method, headers, (body != null) ? body.Length : -1);
			this.connection = new HttpConnection(message);
			bool flag = body != null;
			if (flag)
			{
				this.connection.SetBody(body);
			}
			string result;
			try
			{
				result = new ResponseReader().ReadResponse(this.connection, method);
			}
			finally
			{
				this.connection.Close();
			}
			return result;
		}



		public void SendStreaming(IPropertyBag properties, IResponseReceiver receiver, string url, string account, string method, HeaderCollection headers)
		{
			RequestMessage message = RequestSigner.CreateRequest(properties, url, account, method, headers, -1);
			this.connection = new HttpConnection(message);
			// Instead of returning text, the response is handed to the receiver.
			this.connection.SetResponseReceiver(receiver);
			try
			{
				this.connection.Execute(method);
			}
			finally
			{
				this.connection.Close();
			}
		}

		public HeaderCollection LastResponseHeaders()
		{
			// Returns null before any request has been sent.
			bool flag = this.connection != null;
			HeaderCollection result;
			if (flag)
			{
				result = this.connection.GetResponseHeaders();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public void CloseConnection()
		{
			bool flag = this.connection != null;
			if (flag)
			{
				this.connection.Close();
			}
		}

		public void Flush()
		{
			bool flag = this.connection != null;
			if (flag)
			{
				this.connection.Flush();
			}
		}
	}
}
