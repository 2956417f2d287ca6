/*
 * Prepares requests for a connector. It sets up a JSON request builder for item data, adds
 * credentials from node attributes as headers, and turns certain not-found errors into
 * ResourceNotFoundException.
 */
namespace QueryEngine
{
    using System;
    using System.Net;
    using System.Web.Script.Serialization;
    internal class WorkflowRequestConnector : RequestConnectorBase
    {
        public override IRequestDefinition CreateDefinition()
        {
            JsonRequestBuilder builder = new JsonRequestBuilder(Node);
            builder.Options.SetSeparator('_');
            ConnectionParams keyColumns = new ConnectionParams();
            // Items under the requests path are keyed by their ItemId column, the separator is an
            // underscore, and flattening is turned off.
            keyColumns.Set("/json/requests/items/*", "ItemId");
            builder.Options.SetKeyColumns(keyColumns);
            builder.Options.SetFlatten(false);
            IRequestDefinition definition = builder;
            return definition;
        }

        public override void ApplyAuthentication()
        {
            // The Basic header is added when either basic-auth attribute is non-empty. The custom
            // header with base64 user:password is always added, so user a with password b gives
            // YTpi.
            bool noBasicAuth = StringHelper.IsNullOrEmpty(Node.GetAttribute("BasicAuthUser")) && StringHelper.IsNullOrEmpty(Node.GetAttribute("BasicAuthPassword"));
            if (!noBasicAuth)
            {
                this.Request.SetAuthorization("Basic " + StringHelper.Base64Encode(Node.GetAttribute("BasicAuthUser") + ":" + Node.GetAttribute("BasicAuthPassword")));
            }
            this.Request.AddHeader("X-Cybozu-Authorization", StringHelper.Base64Encode(Node.GetAttribute("user") + ":" + Node.GetAttribute("password")));
        }

        public override void HandleError(System.Exception error)
        {
            bool passThrough;
            // Only a 404 or 520 response whose error message contains one of the two not-found
            // phrases becomes ResourceNotFoundException; all other errors, and a null error, go to
            // the base handler.
            if (error != null && (Response.GetStatusCode() == 404 || Response.GetStatusCode() == 520))
            {
                passThrough = !StringHelper.Contains(StringHelper.GetMessage(error), "Cannot find the specified", true) && !StringHelper.Contains(StringHelper.GetMessage(error), "no longer exists", true);
            }
            else
            {
                passThrough = true;
            }
            if (!passThrough)
            {
                throw new ResourceNotFoundException("The resource was not found");
            }
            base.HandleError(error);
        }
    }
}
