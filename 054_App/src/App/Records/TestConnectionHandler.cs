/*
 * Checks that the supplied credentials can reach MailChimp by issuing a minimal lists request and
 * reporting success=true. It validates the credentials and datacenter first, overrides the request
 * inputs on Parameters, and runs a MailChimpResourceRequest through the context. Any
 * MailChimpException from that request is recast as TestConnectionException.
 */
namespace App.Records {

    internal class TestConnectionHandler : ListOperationBase, IOperation {
        public void Execute(RequestContext context) {
            Initialize(context);
            string apiKey = Parameters.kR("apikey");
            if (PropertyChecker.XE(apiKey) && PropertyChecker.XE(Parameters.kR("oauthaccesstoken"))) {
                throw new MailChimpException("MailChimpError", "An OAuth Access Token or API Key are required for all requests to MailChimp.");
            }
            // Throws only when an API key is present, contains no '-', and XE holds for
            // datacenter. For example, key abc-us6 passes on its own, while key abc also needs a
            // datacenter.
            if (!(apiKey == null || apiKey.IndexOf('-') != -1 || !PropertyChecker.XE(Parameters.kR("datacenter")))) {
                throw new MailChimpException("MailChimpError", "The API Key or Datacenter must be specified in order to connect to MailChimp.");
            }
            // These values replace whatever the caller sent: one lists record, with only lists.id
            // fetched and mapped to a single id column, and no aggregates.
            Parameters.Eu("resource", "lists");
            Parameters.Eu("xpath", "lists");
            Parameters.Eu("fields", "lists.id");
            Parameters.Eu("columns", "id");
            Parameters.Eu("columnxpaths", "id");
            Parameters.Eu("aggregates", "");
            Parameters.Eu("aggregatexpaths", "");
            Parameters.Eu("count", "1");

            try {
                context.Ot(new MailChimpResourceRequest(), Parameters);
                context.Oh("success", "true");
                context.wS();
            } catch (MailChimpException ex) {
                // An error whose o() text matches UnknownHost under Iv gets a message about the
                // key or datacenter; any other error keeps its own message.
                if (PropertyChecker.Iv(ex.o(), "UnknownHost", true)) {
                    throw new MailChimpException("TestConnectionException", "Your API key may be invalid, or you've attempted to access the wrong datacenter. ");
                }
                throw new MailChimpException("TestConnectionException", ex.Message);
            }
        }

        public string GetProcessingUrl() {
            string url = null;
            return url;
        }
    }
}
