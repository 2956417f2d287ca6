/*
 * Turns connector calls into HubSpot API requests and sends results back to the caller.
 * HubSpotRequest maps the queried table to an operation, builds its URL, HTTP verb and optional
 * JSON body, and stores them in the inherited connection bag. It then invokes a
 * HubSpotRequestCommand with itself as the result sink. The two OAuth handlers copy the hubid and
 * caller inputs into connection and invoke an authenticator or URL handler the same way. Each
 * Execute calls Initialize before writing to connection, and results return through
 * CopyParameters. DelegatingProvider forwards parameter lookups to one static translator.
 */
namespace ApiRouting
{
    /// <summary>
    /// Handles deletes for the supported tables, plus removing contacts from a list and
    /// unsubscribing an email. Every request carries the OAuth access token as a parameter.
    /// </summary>
    class HubSpotRequest : SchemaJsonBuilder, IRequestHandler, IResultSink
    {
        public void Execute(ConnectorContext operationContext)
        {
            // Runs first so the inherited connection bag exists before any of the SetValue calls
            // below.
            Initialize(operationContext);
            LanguageServiceContext service = (LanguageServiceContext)operationContext.GetService("language.service");
            PropertyBag query = service.GetItem("_query");
            PropertyBag connectionProperties = service.GetItem("_connection");
            string table, url, requestType;
            RequestRouter.ApiOperation operation;
            string postData, repeatElement;
            // An empty or absent OAuthAccessToken throws here, before any URL is built. Otherwise
            // the token goes into the paramnames#/paramvalues# pair as an access_token parameter.
            bool missingToken = StringHelper.IsNullOrEmpty(connectionProperties.GetValue("OAuthAccessToken"));
            if (!missingToken)
            {
                connection.SetValue("paramnames#", "access_token");
                connection.SetValue("paramvalues#", connectionProperties.GetValue("OAuthAccessToken"));
            }
            else
            {
                throw new ConnectorException("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
            }
            table = query.GetValue("table");
            url = "";
            // DELETE is the default verb. Only the ContactsInList and EmailSubscriptions branches
            // switch it to POST and set postdata.
            requestType = "DELETE";
            // If the table matches no branch, operation stays None and url stays empty, and both
            // values are still written and the command invoked below.
            operation = RequestRouter.ApiOperation.None;
            // Table names are compared case-insensitively, so "companies" selects this branch. The
            // key input is URL-encoded and appended as a path segment: a companyid of 42 gives the
            // endpoint plus "/42".
            if (TextUtil.EqualsIgnoreCase(table, "Companies"))
            {
                operation = RequestRouter.ApiOperation.DeleteCompany;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("companyid"));
            }
            else if (TextUtil.EqualsIgnoreCase(table, "Contacts"))
            {
                operation = RequestRouter.ApiOperation.DeleteContact;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("vid"));
            }
            else if (TextUtil.EqualsIgnoreCase(table, "Deals"))
            {
                operation = RequestRouter.ApiOperation.DeleteDeal;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("dealid"));
            }
            else if (TextUtil.EqualsIgnoreCase(table, "ContactsInList"))
            {
                // Both VID and ListId are checked before any URL or body is built. The listid
                // input is then substituted into the endpoint template with string.Format rather
                // than appended, and is not URL-encoded here.
                RequireValue("VID");
                RequireValue("ListId");
                operation = RequestRouter.ApiOperation.RemoveContactFromList;
                url = string.Format(RequestRouter.GetEndpointUrl(operation), operationContext.GetInput("listid"));
                // The body built by BuildVidsPayload is sent with POST instead of a DELETE to a
                // list URL.
                postData = BuildVidsPayload();
                connection.SetValue("postdata", postData);
                requestType = "POST";
            }
            else if (TextUtil.EqualsIgnoreCase(table, "ContactLists"))
            {
                operation = RequestRouter.ApiOperation.DeleteContactList;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("listid"));
            }
            else if (TextUtil.EqualsIgnoreCase(table, "CompanyProperties"))
            {
                operation = RequestRouter.ApiOperation.DeleteCompanyProperty;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("name"));
            }
            else if (TextUtil.EqualsIgnoreCase(table, "CompanyPropertyGroups"))
            {
                operation = RequestRouter.ApiOperation.DeleteCompanyPropertyGroup;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("name"));
            }
            else if (TextUtil.EqualsIgnoreCase(table, "ContactProperties"))
            {
                operation = RequestRouter.ApiOperation.DeleteContactProperty;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("name"));
            }
            else if (TextUtil.EqualsIgnoreCase(table, "ContactPropertyGroups"))
            {
                operation = RequestRouter.ApiOperation.DeleteContactPropertyGroup;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("name"));
            }
            else if (TextUtil.EqualsIgnoreCase(table, "DealProperties"))
            {
                operation = RequestRouter.ApiOperation.DeleteDealProperty;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("name"));
            }
            else if (TextUtil.EqualsIgnoreCase(table, "DealPropertyGroups"))
            {
                operation = RequestRouter.ApiOperation.DeleteDealPropertyGroup;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("name"));
            }
            else if (TextUtil.EqualsIgnoreCase(table, "Forms"))
            {
                operation = RequestRouter.ApiOperation.DeleteForm;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("guid"));
            }
            else if (TextUtil.EqualsIgnoreCase(table, "Settings"))
            {
                operation = RequestRouter.ApiOperation.DeleteSetting;
                // Settings passes the name in a query string rather than a path segment, and the
                // URL ends with "&".
                url = RequestRouter.GetEndpointUrl(operation) + "?name=" + StringHelper.UrlEncode(operationContext.GetInput("name")) + "&";
            }
            else if (TextUtil.EqualsIgnoreCase(table, "SocialMediaMessages"))
            {
                operation = RequestRouter.ApiOperation.DeleteSocialMediaMessage;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("messageguid"));
            }
            else if (TextUtil.EqualsIgnoreCase(table, "Workflows"))
            {
                operation = RequestRouter.ApiOperation.DeleteWorkflow;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("id"));
            }
            else if (TextUtil.EqualsIgnoreCase(table, "EmailSubscriptions"))
            {
                // This branch does not delete. It POSTs a body that marks the subscription with
                // the given subscriptionId as subscribed false for the URL-encoded email.
                operation = RequestRouter.ApiOperation.UpdateEmailSubscription;
                url = RequestRouter.GetEndpointUrl(operation) + "/" + StringHelper.UrlEncode(operationContext.GetInput("email"));
                // Only the id is JSON-encoded. The rest of the body is a fixed literal.
                postData = "{\r\n  \"subscriptionStatuses\":[\r\n    {\r\n      \"id\": " + StringHelper.JsonEncode(operationContext.GetInput("subscriptionId")) + ",\r\n      \"subscribed\": false\r\n    }\r\n  ]\r\n}";
                connection.SetValue("postdata", postData);
                requestType = "POST";
            }
            // The repeat element is looked up for whichever operation was chosen, including None
            // when no table matched.
            repeatElement = RequestRouter.GetResourcePath(operation);
            connection.SetValue("url", url);
            connection.SetValue("requesttype", requestType);
            connection.SetValue("repeatelement", repeatElement);
            // Passing this as the sink makes each result come back through CopyParameters.
            operationContext.Invoke(new HubSpotRequestCommand(), connection, this);
        }
        /// <summary>
        /// Returns a fixed XML block with wildcard input and output descriptions. The OAuth
        /// handlers below return the same text.
        /// </summary>
        public string GetDescription()
        {
            XmlBuilder builder = new XmlBuilder();
            builder.AppendLine("<rsb:info                     desc='Executes a request against Hubspot.'>");
            builder.AppendLine("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            builder.AppendLine("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            builder.AppendLine("</rsb:info>");
            string description = builder.ToString();
            return description;
        }
        /// <summary>
        /// Copies only the first value of each key into context, ignoring any further values, then
        /// flushes once after all keys are added. An empty bag still causes one flush.
        /// </summary>
        public void CopyParameters(PropertyBag parameters)
        {
            string[] keys = parameters.GetKeys();
            for (int i = 0; i < keys.Length; i++)
            {
                context.AddValue(keys[i], parameters.GetValueAt(keys[i], 0));
            }
            context.Flush();
        }
    }
    /// <summary>
    /// Requests an OAuth access token for the portal named by the connection's hubid.
    /// </summary>
    class OAuthTokenRequest : SchemaJsonBuilder, IRequestHandler, IResultSink
    {
        public void Execute(ConnectorContext operationContext)
        {
            Initialize(operationContext);
            LanguageServiceContext service = (LanguageServiceContext)operationContext.GetService("language.service");
            PropertyBag connectionProperties = service.GetItem("_connection");
            // A missing or empty hubid throws before anything is written to connection or invoked.
            bool hasHubId = !StringHelper.IsNullOrEmpty(connectionProperties.GetValue("hubid"));
            if (!hasHubId)
            {
                throw ErrorFactory.Create("GetOAuthAccessToken", "The HubId must be specified to retrieve an access token.");
            }
            // authmode and scope come from the call inputs, while portalid comes from the
            // connection's hubid.
            connection.SetValue("authmode", operationContext.GetInput("authmode"));
            connection.SetValue("portalid", connectionProperties.GetValue("hubid"));
            connection.SetValue("scope", operationContext.GetInput("scope"));
            // The authenticator's results come back through this object's CopyParameters.
            operationContext.Invoke(new HubSpotAuthenticator(), connection, this);
        }
        public string GetDescription()
        {
            XmlBuilder builder = new XmlBuilder();
            builder.AppendLine("<rsb:info                     desc='Executes a request against Hubspot.'>");
            builder.AppendLine("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            builder.AppendLine("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            builder.AppendLine("</rsb:info>");
            string description = builder.ToString();
            return description;
        }
        public void CopyParameters(PropertyBag parameters)
        {
            string[] keys = parameters.GetKeys();
            for (int i = 0; i < keys.Length; i++)
            {
                context.AddValue(keys[i], parameters.GetValueAt(keys[i], 0));
            }
            context.Flush();
        }
    }
    /// <summary>
    /// Builds the OAuth authorization URL for the connection's hubid, using the caller's callback
    /// URL and scope.
    /// </summary>
    class OAuthAuthorizationUrlRequest : SchemaJsonBuilder, IRequestHandler, IResultSink
    {
        public void Execute(ConnectorContext operationContext)
        {
            Initialize(operationContext);
            LanguageServiceContext service = (LanguageServiceContext)operationContext.GetService("language.service");
            PropertyBag connectionProperties = service.GetItem("_connection");
            // Same hubid check as the token handler, but reported under the
            // GetOAuthAuthorizationURL name.
            bool hasHubId = !StringHelper.IsNullOrEmpty(connectionProperties.GetValue("hubid"));
            if (!hasHubId)
            {
                throw ErrorFactory.Create("GetOAuthAuthorizationURL", "The HubId must be specified to retrieve an access token.");
            }
            // callbackurl and scope come from the call inputs, while portalid comes from the
            // connection's hubid.
            connection.SetValue("callbackurl", operationContext.GetInput("callbackurl"));
            connection.SetValue("portalid", connectionProperties.GetValue("hubid"));
            connection.SetValue("scope", operationContext.GetInput("scope"));
            // OAuthUrlHandler's output is returned through CopyParameters.
            operationContext.Invoke(new OAuthUrlHandler(), connection, this);
        }
        public string GetDescription()
        {
            XmlBuilder builder = new XmlBuilder();
            builder.AppendLine("<rsb:info                     desc='Executes a request against Hubspot.'>");
            builder.AppendLine("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
            builder.AppendLine("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
            builder.AppendLine("</rsb:info>");
            string description = builder.ToString();
            return description;
        }
        public void CopyParameters(PropertyBag parameters)
        {
            string[] keys = parameters.GetKeys();
            for (int i = 0; i < keys.Length; i++)
            {
                context.AddValue(keys[i], parameters.GetValueAt(keys[i], 0));
            }
            context.Flush();
        }
    }
    /// <summary>
    /// Provides extra connection parameter names and values by delegating to a
    /// HubSpotQueryTranslator.
    /// </summary>
    class DelegatingProvider : ConnectorBase
    {
        /// <summary>
        /// Static, so all provider instances share one translator and whatever state it holds.
        /// </summary>
        private static HubSpotQueryTranslator translator = new HubSpotQueryTranslator();
        
        /// <summary>
        /// Returns whatever names the translator reports as extra properties, unchanged.
        /// </summary>
        public override ItemList<string> GetParameterNames()
        {
            ItemList<string> names;
            names = translator.GetExtraPropertyNames();
            return names;
        }
        /// <summary>
        /// Passes the name and query through to the translator and returns its value as is.
        /// </summary>
        public override string ResolveValue(string name, QueryContext query)
        {
            string value;
            value = translator.GetParameterValue(name, query);
            return value;
        }
    }
}
