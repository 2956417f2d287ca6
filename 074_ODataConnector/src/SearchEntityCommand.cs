/*
 * Defines the search action over an OData service. Execute builds an ODataService from the
 * context, stores it, and runs Initialize. It then calls Query with the url input, the urltype
 * input, and the input read under the empty name. GetDescription advertises the query-shaping
 * inputs the service is meant to read: entityset, urltype, keys, and the select, expand, filter,
 * orderby, skip, top and count options. It also lists custom query options, the shared inputs, and
 * the timeout, proxy, firewall and logfile inputs.
 */
namespace ODataConnector
{
    class SearchEntityCommand : ConnectorCommandBase, IAction
    {
        public void Execute(ActionContext context)
        {
            service = new ODataService(context);
            // The service field must be set before Initialize, in the same order as the other
            // commands.
            this.Initialize(context);

            // Only url and urltype are passed by name. The other declared inputs, such as filter
            // or top, are not read here, and Query receives them only through the third argument
            // if at all.
            service.Query(context.GetInput("url"), context.GetInput("urltype"), context.GetInput(""));
        }

        /// <summary>
        /// Returns a fresh markup string per call. Here url is optional, unlike the commands that
        /// mark it required.
        /// </summary>
        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();

            builder.AppendLine("<rsb:info                    desc='Searches for information about the entity.'>");
            builder.AppendLine(ConnectorCommandBase.CommonInputs);
            // url is not required here because the entityset description allows either url with
            // entityset or a direct url to be specified.
            builder.AppendLine("<input name='url'            desc='Url to the Odata services file.' source='odata_url' />");
            builder.AppendLine(ConnectorCommandBase.AuthenticationInputs);
            builder.AppendLine("<input name='entityset'      desc='The entity set to search. Either the url and entityset, or the directurl must be specified.' />");
            // urltype defaults to search; the other values are id, direct and entityhref.
            builder.AppendLine("<input name='urltype'        desc='The type of url.' default='search' value='search, id, direct, entityhref' />");
            // keys is a comma-separated list of key fields. Its description says it is needed to
            // produce a valid id when the response is JSON.
            builder.AppendLine("<input name='keys'           desc='The key fields in a comma separated list. This is required to return a valid id for JSON responses.' />");
            // select defaults to *, meaning all properties. A narrower list restricts the returned
            // properties.
            builder.AppendLine("<input name='select'         desc='Specifies a sub set of properties to return.' default='*' />");
            // expand takes a comma-separated list of related record names to retrieve with each
            // record.
            builder.AppendLine("<input name='expand'         desc='Comma separated list of related records that should be retrieved in the record or collection. For example: opportunity_customer_accounts,user_accounts.' />");
            builder.AppendLine("<input name='filter'         desc='Specifies an expression or function that must evaluate to true for a record to be returned in the collection. For example: Address1_City eq &apos;Richmond&apos;' />");
            builder.AppendLine("<input name='orderby'        desc='Determines what values are used to order a collection of records.' />");
            // skip and top together page through results. For example, skip 20 and top 10 asks for
            // records 21 through 30.
            builder.AppendLine("<input name='skip'           desc='Sets the number of records to skip before it retrieves records in a collection.' />");
            builder.AppendLine("<input name='top'            desc='Determines the maximum number of records to return.' />");
            // count takes None, CountOnly or InlineCount, with None as the default.
            builder.AppendLine("<input name='count'          desc='Whether to return a count or not.' values='None,CountOnly,InlineCount', default='None'/>");
            // Custom options are given as one string in a=b&c=d form and are meant to be added to
            // the request URL.
            builder.AppendLine("<input name='customqueryoptions'  desc='A string defining any custom query options allowed in the url. Enter them in the form a=b&c=d&e=...' />");
            builder.AppendLine("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            builder.AppendLine("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            builder.AppendLine("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            builder.AppendLine("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            builder.AppendLine("");
            // The wildcard output means the fields vary with the entity type, while id is declared
            // by name.
            builder.AppendLine("<output name='*'             desc='Output varies depending on the type of entity.' />");
            builder.AppendLine("<output name='id'            desc='Id of the entity.' />");
            builder.AppendLine("</rsb:info>");

            string truth = builder.ToString();
            return truth;
        }
    }
}
