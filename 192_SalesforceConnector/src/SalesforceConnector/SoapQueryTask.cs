/*
 * Runs one query over an HttpCall for ServiceQueryRunner. Without a listener, the decoded response
 * is kept in result for GetResultValue. With a listener, the query is handed to call.L and result
 * stays null. GetResultRows always returns null.
 */
namespace SalesforceConnector {
using System.CodeDom.Compiler;
using System.Web;
using System.Security;
    internal class SoapQueryTask : IResultSource {
        private readonly string query;
        private readonly string requestId;
        private readonly HttpRequestBuilder request;
        private string result;
        private readonly IDownloadListener listener;

        public SoapQueryTask(HttpRequestBuilder request, string query, IDownloadListener listener, string requestId) {
            this.query = query;
            this.requestId = requestId;
            this.request = request;
            this.listener = listener;
        }

        private HttpCall CreateCall() {
            HttpCall call = new HttpCall(request);
            call.A(this.requestId);
            call.B(listener);
            return call;
        }

        public void Run() {
            HttpCall call = null;
            try {
                call = this.CreateCall();
                if ((listener == null)) {
                    ResponseDecoder decoder = new ResponseDecoder();
                    try {
                        result = decoder.t(call, this.query, null);
                    } catch (SoapFaultException ) {
                        result = decoder.f();
                        throw;
                    }
                } else {
                    call.L(this.query);
                }
            } finally {
                // The null check covers CreateCall throwing; any call that was created is released
                // even when Run fails.
                if ((call != null)) {
                    call.u();
                }

            }
        }

        public ObjectList<IResultRow> GetResultRows() {
            ObjectList<IResultRow> rows = null;
            return rows;
        }

        public string GetResultValue() {
            string value = result;
            return value;
        }
    }
}
