/*
 * Sends postdata as a POST body to the resource URL for the datacenter and passes the reply to
 * BuildResponseSchema. It fails early when XE holds for resource or for postdata.
 */
namespace App.Records {

    internal class PostRequestHandler : MailChimpClientBase, IOperation {
        public string GetProcessingUrl() {
            string url = null;
            return url;
        }

        public void Execute(RequestContext context) {
            string resource = context.dc("resource");
            string dataCenter;
            string url;
            string postData;
            bool valid;
            valid = !PropertyChecker.XE(resource);
            if (!valid) {
                throw new MailChimpException("MailChimpException", "No resource specified");
            }
            dataCenter = context.dc("datacenter");
            // No id is appended, so the POST targets the resource path itself; for example, lists
            // under datacenter us6 gives a URL ending in /3.0/lists.
            url = MailChimpClientBase.ApiBaseUrl.Replace("{dc}", dataCenter) + "/" + resource;
            postData = context.dc("postdata");
            valid = !PropertyChecker.XE(postData);
            if (!valid) {
                throw new MailChimpException("MailChimpError", "No post data specified");
            }
            // When a logfile is set, SendRequest logs this body at level 3 before sending it.
            this.BuildResponseSchema(this.SendRequest(context, url, postData, "POST"), context);
        }
    }
}
