/*
 * Defines the operation that describes one entity and its columns from OData metadata. Execute
 * builds a fresh ODataService from the context, applies the base settings, and calls
 * LoadMetadata(true). GetDescriptor returns a fixed rsb:info text. It declares the required url,
 * the optional entity and entityset inputs, and the shared timeout, proxy, firewall and logfile
 * inputs. It ends with the shared OData output block.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace AttributeFormatters
{
    /// <summary>
    /// Holds no fields of its own, and each Execute works on the inherited odataSettings.
    /// </summary>
    internal class DescribeEntity : ODataOperationBase, IOperation
    {
        public void Execute(IExecutionContext context)
        {
            // The service is constructed from the context of this call, so settings from an
            // earlier call do not carry over through the field.
            this.odataSettings = new ODataService(context);
            base.ApplyODataSettings(context);
            // LoadMetadata runs only after ApplyODataSettings, which keeps the base settings step
            // ahead of the request.
            this.odataSettings.LoadMetadata(true);
        }

        public string GetDescriptor()
        {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.LH("<rsb:info                    desc='Returns information about a specific entity and its columns.'>");
            builder.LH(ODataOperationBase.ODataNamespaceDescription);
            // url is the one required input here, and the entity and entityset inputs below
            // declare neither required nor default.
            builder.LH("<input name='url'            desc='Url to the Odata services file.' required='true' source='odata_url' />");
            builder.LH(ODataOperationBase.ODataInputDescription);
            // Both entity and entityset are optional in the descriptor, so callers may give
            // either, both or neither.
            builder.LH("<input name='entity'         desc='The entity name you want to describe.' />");
            builder.LH("<input name='entityset'      desc='The entity set containing entities you want to describe.' />");

            builder.LH("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            builder.LH("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            builder.LH("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            builder.LH("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");

            builder.LH("");
            // The shared output fragment keeps this operation's output columns identical to those
            // of DescribeEntities.
            builder.LH(ODataOperationBase.ODataOutputDescription);

            builder.LH("</rsb:info>");
            return builder.ToString();
        }
    }
}
