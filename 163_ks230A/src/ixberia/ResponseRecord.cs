/*
 * Holds one HTTP response: URI, status code, headers, body and a sequence number. The fields are
 * set only in the constructor and read through getters. The header map is kept by reference, so
 * changes made to it elsewhere show through GetHeaders.
 */
namespace ixberia
{
    internal sealed class ResponseRecord
    {
        private string _uri;
        private int _statusCode;
        private WNL<string, string> _headers;
        private string _body;
        private int _sequence;

        internal ResponseRecord(string uri, int statusCode, WNL<string, string> headers, string body, int sequence)
        {
            _uri = uri;
            _statusCode = statusCode;
            _headers = headers;
            _body = body;
            _sequence = sequence;
        }

        public string GetUri()
        {
            return _uri;
        }

        public int GetStatusCode()
        {
            return _statusCode;
        }

        public WNL<string, string> GetHeaders()
        {
            return _headers;
        }

        public string GetBody()
        {
            return _body;
        }

        public int GetSequence()
        {
            return _sequence;
        }
    }
}
