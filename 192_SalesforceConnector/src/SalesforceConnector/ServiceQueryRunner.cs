/*
 * Runs a single query by wrapping it in a SoapQueryTask and executing it through a RequestRunner,
 * then returns the task's result string. SetRequestId and SetCredentials only affect queries
 * started after they are called. Each RunQuery call replaces currentTask.
 */
namespace SalesforceConnector {
using System;
using System.CodeDom.Compiler;
using System.Web;
using System.Security;
    internal class ServiceQueryRunner {
        private string requestId = null;
        private IDownloadListener listener = null;
        private readonly HttpRequestBuilder request;
        public SoapQueryTask currentTask = null;
        private readonly ConnectionSettings settings;

        public ServiceQueryRunner(ConnectionSettings settings, HttpRequestBuilder request) {
            this.request = request;
            this.settings = settings;
        }

        public void SetRequestId(string requestId) {
            this.requestId = requestId;
        }

        public void SetCredentials(IDownloadListener listener) {
            this.listener = listener;
        }

        public string RunQuery(string query) {
            currentTask = new SoapQueryTask(this.request, query, listener, requestId);
            RequestRunner runner = new RequestRunner(settings, currentTask);
            try {
                // Any exception from the runner becomes a code 500 fault, with the original kept
                // as the inner exception.
                runner.ob();
            } catch (Exception exc) {
                throw new SoapFaultException("500", DataUtils.vg(exc), exc);
            }
            // If runner.L() holds any entries, only the first one is turned into a fault.
            if ((runner.L().NF() > 0)) {
                throw new SoapFaultException("500", DataUtils.vg(runner.L().FT(0)));
            }
            string result = currentTask.GetResultValue();
            return result;
        }

        /// <summary>
        /// Before any query has run, this returns "".
        /// </summary>
        public string GetResult() {
            if ((currentTask != null)) {
                return currentTask.GetResultValue();
            }

            return "";
        }
    }
}
