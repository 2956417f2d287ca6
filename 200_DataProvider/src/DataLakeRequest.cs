/*
 * Sends signed HTTP requests for the Data Lake upload path. RequestSigner3.CreateRequest builds
 * each request, and the client it feeds is kept in a field. Responses are read either as text
 * through ReplayListener or streamed to a listener. The client is reset after every request, but
 * stays in the field so GetResponse can read the headers of the most recent call. Because that
 * field is replaced per request, one instance handles one request at a time, and each
 * DataLakeAppendJob creates its own.
 */
namespace DataProvider
{
    internal sealed class DataLakeRequest
    {
        public string SendRequest(IDatabase database, AttributeCollection2 context, string url, string account, string method, CookieJar headers)
        {
            string r = SendRequestWithBody(database, context, url, account, method, headers, null);
            return r;
        }

        public string SendRequestWithBody(IDatabase database, AttributeCollection2 context, string url, string account, string method, CookieJar headers, byte[] body)
        {
            // The content length is body.Length, or -1 when there is no body.
            HttpRequest2 y = RequestSigner3.CreateRequest(database, context, url, account, method, headers, body != null ? body.Length : -1);

            // Set http client
            client = new HttpRequest(y);

            if (body != null)
            {
                // set the content/body of the request
                client.SetBodyBytes(body);
            }

            string text;

            // Call the rest
            try
            {
                text = new ReplayListener().A(client, method);
            }
            finally
            {
                // Reset runs on success and on failure, so a failed call does not leave the client
                // holding the request.
                client.Reset();
            }

            return text;
        }

        public void SendStreamRequest(IDatabase database, AttributeCollection2 context, IResponseListener listener, string url, string account, string method, CookieJar headers)
        {
            HttpRequest2 sy = RequestSigner3.CreateRequest(database, context, url, account, method, headers, -1);

            client = new HttpRequest(sy);

            // The listener receives the response through the handler; nothing is returned to the
            // caller.
            client.SetHandler(listener);
            try
            {
                client.Execute(method);
            }
            finally
            {
                client.Reset();
            }
        }

        public CookieJar GetResponse()
        {
            if (client != null)
                return client.GetResponseHeaders();
            else
                return null;
        }

        public void CloseSession()
        {
            if (client != null)
            {
                client.Reset();
            }
        }

        /// <summary>
        /// Release is separate from the Reset done after each request; CloseSession only repeats
        /// the Reset.
        /// </summary>
        public void FinishSession()
        {
            if (client != null)
            {
                client.Release();
            }
        }

        private HttpRequest client;
    }
}
