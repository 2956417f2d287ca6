/*
 * Sends a DELETE for one resource item, builds the URL from datacenter, resource and id, and
 * passes the reply to BuildResponseSchema.
 */
namespace App.Records {

    internal class DeleteRequestHandler : MailChimpClientBase, IOperation {
        public string GetProcessingUrl() {
            string url = null;
            return url;
        }

        public void Execute(RequestContext context) {
            string resource = context.dc("resource");
            string dataCenter;
            string id;
            string url;
            bool valid;
            valid = !PropertyChecker.XE(resource);
            if (!valid) {
                throw new MailChimpException("MailChimpException", "No resource specified");
            }
            dataCenter = context.dc("datacenter");
            id = context.dc("id");
            // Example: datacenter us6, resource lists and id abc fill {dc} and give a URL ending
            // in /3.0/lists/abc. Only resource is checked, so datacenter and id go in exactly as
            // dc returns them.
            url = MailChimpClientBase.ApiBaseUrl.Replace("{dc}", dataCenter) + "/" + resource + "/" + id;
            // With a null body, SendRequest skips the logging and body step.
            this.BuildResponseSchema(this.SendRequest(context, url, null, "DELETE"), context);
        }
    }
}
