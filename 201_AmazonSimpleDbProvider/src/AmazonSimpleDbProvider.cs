/*
 * Each internal command class here exposes one SimpleDB operation to a connector host.
 * GetDefinition returns an rsb:info XML block that declares the command's inputs and outputs.
 * Execute reads those inputs from a RequestContext, configures a RequestBuilder, runs the call and
 * writes results back as outputs and pushed items. Every Execute follows the same order: optional
 * platform HTTP client setup, then ApplyConnectionSettings, then domain or paging setup, then the
 * request itself. Commands that return data implement IResultHandler and pass themselves to the
 * RequestBuilder; they build rows from its callbacks by holding the latest domain or item in a
 * field until the next callback or the end of Execute flushes it.
 */
namespace AmazonSimpleDbProvider {
    /// <summary>
    /// Stateless command: each Execute creates its own builder, so nothing carries over between
    /// calls.
    /// </summary>
    internal class DeleteDomain : ConnectorCommand {
        /// <summary>
        /// Builds the definition from five fragments in a fixed order: the opening rsb:info tag,
        /// the shared namespace XML, the credential and domain inputs, the shared common inputs,
        /// and the connection inputs plus outputs with the closing tag.
        /// </summary>
        public string GetDefinition() {
            string definition;
            string[] parts = new string[5];
            parts[0] = "<rsb:info desc='Deletes a SimpleDb Domain. Note that calling this operation on a domain that does not exist will not result in an error response.'>";
            // The shared namespace declarations come right after the opening tag, so that any
            // prefixes they declare are in scope for every input and output that follows.
            parts[1] = AmazonProductSearch.AmazonNamespaceXml;
            
            parts[2] = "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey /><input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />";
            
            // CommonInputs is shared with every other command here, so a change to it changes all
            // of their definitions at once.
            parts[3] = ProcedureSupport.CommonInputs;
            
            // This fragment holds the closing </rsb:info> tag, so it must stay the last element of
            // the array or the concatenated XML is not well formed.
            parts[4] = "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=success desc='A boolean value indicating whether or not the domain deletion was a success.' /></rsb:info>";
            
            // string.Concat joins the array in index order, so the slot numbers above decide the
            // order of the XML.
            definition = string.Concat(parts);
            return definition;
        }
        
        /// <summary>
        /// Unlike the other commands, this Execute has no try/catch and no TransferredRequest
        /// setting. An exception from DeleteDomain therefore leaves this method as it was thrown,
        /// without being wrapped in a ConnectorException or passed to LogTransfer.
        /// </summary>
        public void Execute(RequestContext context) {
            RequestBuilder builder = new RequestBuilder();
            
            // The flag is the negation of UsePlatformHttpClient, so the block below runs only when
            // that helper returns true.
            bool skipPlatformClient = !RequestHelper.UsePlatformHttpClient();
            if (!skipPlatformClient) {
                // The platform client is configured against this context before the builder is
                // told to use it, and both steps happen before ApplyConnectionSettings.
                RequestHelper.ConfigurePlatformHttpClient(context, null);
                builder.Config("UsePlatformHTTPClient=true");
            }
            
            // Connection settings are applied after the platform-client flag and before any
            // operation data; every command in this namespace keeps this order.
            ProcedureSupport.ApplyConnectionSettings(context, builder);
            
            builder.SetDomain(context.GetInput("domain"));
            
            builder.DeleteDomain();
            
            // success is written only after DeleteDomain returns normally; no path here ever
            // writes "false", because a failure leaves by exception before this line.
            context.SetOutput("success", "true");
            
            // Exactly one row is pushed, titled with fixed text and carrying the domain input as
            // its second argument.
            context.PushItem("Domain deleted", context.GetInput("domain"));
        }
    }
    
    /// <summary>
    /// Deletes one item by name; like DeleteDomain it holds no state between calls.
    /// </summary>
    internal class DeleteItem : ConnectorCommand {
        public string GetDefinition() {
            string definition;
            string[] parts = new string[5];
            parts[0] = "<rsb:info desc='Deletes an entire item from a SimpleDb Domain.'>";
            parts[1] = AmazonProductSearch.AmazonNamespaceXml;
            
            parts[2] = "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey /><input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />";
            
            parts[3] = ProcedureSupport.CommonInputs;
            
            parts[4] = "<input name=itemname    desc='A unique item name for the row.' required=true /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=success    desc='A boolean value indicating whether or not the delete was successful.' /></rsb:info>";
            
            definition = string.Concat(parts);
            return definition;
        }
        
        /// <summary>
        /// Unlike DeleteDomain, this Execute records the transfer on both success and failure and
        /// wraps failures in a ConnectorException.
        /// </summary>
        public void Execute(RequestContext context) {
            RequestBuilder builder = new RequestBuilder();
            
            // TransferredRequest is switched on first, before platform-client and connection
            // settings, and it stays on for the whole request; every command that calls
            // LogTransfer sets it.
            builder.Config("TransferredRequest=On");
            
            bool skipPlatformClient = !RequestHelper.UsePlatformHttpClient();
            if (!skipPlatformClient) {
                RequestHelper.ConfigurePlatformHttpClient(context, null);
                builder.Config("UsePlatformHTTPClient=true");
            }
            
            ProcedureSupport.ApplyConnectionSettings(context, builder);
            
            builder.SetDomain(context.GetInput("domain"));
            
            // Only the request and the output writing sit inside the try block; errors raised by
            // configuration steps above it propagate unwrapped.
            try {
                // itemname is required by the definition; the value is passed to DeleteItem as
                // read, with no check here.
                builder.DeleteItem(context.GetInput("itemname"));
                
                // LogTransfer runs before success is set, so whatever it records is in place even
                // if a later output call throws.
                AmazonProductSearch.LogTransfer(context, builder);
                
                context.SetOutput("success", "true");
                
                context.PushItem("Item deleted", context.GetInput("itemname"));
            } catch (System.Exception ex) {
                // On failure LogTransfer is also given the builder, so the failed exchange is
                // passed on too, and then a ConnectorException built from the original exception
                // is thrown.
                AmazonProductSearch.LogTransfer(context, builder);
                throw new ConnectorException(ex);
            }
        }
    }
    
    /// <summary>
    /// Fetches one item's attributes. Results arrive through the IResultHandler callbacks during
    /// GetAttributes, and only OnAttribute records anything.
    /// </summary>
    internal class GetItem : ConnectorCommand, IResultHandler {
        /// <summary>
        /// Kept in a field because the callbacks have no context parameter. Execute assigns it
        /// before the builder can call back, so one instance should serve one Execute at a time.
        /// </summary>
        private RequestContext context;
        
        /// <summary>
        /// Set by OnAttribute. Execute uses it to decide whether the item produced any row at all.
        /// </summary>
        private bool hasAttributes = false;
        
        public string GetDefinition() {
            string definition;
            string[] parts = new string[5];
            parts[0] = "<rsb:info desc='Retrieves a single item, and all of it&apos;s attributes from a SimpleDB Domain.'>";
            parts[1] = AmazonProductSearch.AmazonNamespaceXml;
            
            parts[2] = "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey /><input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />";
            
            parts[3] = ProcedureSupport.CommonInputs;
            
            parts[4] = "<input name=itemname        desc='The name of the item to retrieve.' required=true /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=meta:itemname  desc='The name of the item.' /><output name=*              desc='Output varies depending on item attributes.' /></rsb:info>";
            
            definition = string.Concat(parts);
            return definition;
        }
        
        /// <summary>
        /// Flow: store the context, build a builder with this object as handler, configure it, call
        /// GetAttributes, then push a single row if any attribute arrived.
        /// </summary>
        public void Execute(RequestContext requestContext) {
            this.context = requestContext;
            // Passing this registers the command as the result handler, so OnAttribute is invoked
            // during the GetAttributes call below.
            RequestBuilder builder = new RequestBuilder(this);
            
            builder.Config("TransferredRequest=On");
            
            // As in the other commands, the inverted flag means the block runs only when the
            // platform HTTP client is enabled.
            bool skip = !RequestHelper.UsePlatformHttpClient();
            if (!skip) {
                RequestHelper.ConfigurePlatformHttpClient(requestContext, null);
                builder.Config("UsePlatformHTTPClient=true");
            }
            
            ProcedureSupport.ApplyConnectionSettings(requestContext, builder);
            
            builder.SetDomain(this.context.GetInput("domain"));
            
            try {
                // While this call runs, OnAttribute writes each attribute straight into the
                // context outputs, so by the time it returns every value for the item is already
                // set.
                builder.GetAttributes(requestContext.GetInput("itemname"));
                
                AmazonProductSearch.LogTransfer(this.context, builder);
                
                // Example: an item with two attributes sets hasAttributes, so one row titled "Item
                // <name>" is pushed. An item that comes back with no attributes pushes nothing and
                // raises no error.
                skip = !hasAttributes;
                if (!skip) {
                    this.context.SetOutput("meta:itemname", requestContext.GetInput("itemname"));
                    // All attribute outputs written by OnAttribute share this one pushed row,
                    // along with meta:itemname.
                    this.context.PushItem("Item " + requestContext.GetInput("itemname"), null);
                }
            } catch (System.Exception ex) {
                // On failure the transfer is passed to LogTransfer before a ConnectorException
                // built from the original exception is thrown.
                AmazonProductSearch.LogTransfer(requestContext, builder);
                throw new ConnectorException(ex);
            }
        }
        
        /// <summary>
        /// These callbacks are deliberately empty for this command; GetItem builds its row only
        /// from OnAttribute.
        /// </summary>
        public void OnIndexedValue(int index, string value) {
        }
        
        public void OnAttributeName(string name, string value) {
        }
        
        /// <summary>
        /// Writes each returned attribute as two outputs: the value under a normalized name with a
        /// trailing "#", and the original name under "map:" plus the normalized name.
        /// </summary>
        public void OnAttribute(string itemName, string name, string value) {
            // An AttributeException from either SetOutput call is swallowed, so that attribute is
            // dropped and later attributes are still processed.
            try {
                // The flag is set before normalizing or writing, so it stays true even when the
                // write of this attribute then fails.
                hasAttributes = true;
                // Example: for an attribute named "Unit Price" whose normalized form is N, the
                // outputs are N# = its value and map:N = "Unit Price". The map entry lets a reader
                // recover the raw name.
                string outputName = RequestHelper.NormalizeName(name);
                this.context.SetOutput(outputName + "#", value);
                this.context.SetOutput("map:" + outputName, name);
            } catch (AttributeException) {
            }
        }
        
        public void OnDomainName(string name) {
        }
        
        public void OnItemName(string name) {
        }
        
        public void OnFinished(string nextToken) {
        }
        
        public void OnBinaryValue(byte[] data, string itemName, string name, string value, bool[] flags) {
        }
    }
    
    /// <summary>
    /// Lists domain names one per row. OnDomainName emits the previously held domain whenever a new
    /// one arrives, and Execute emits the last one after ListDomains returns.
    /// </summary>
    internal class ListDomains : ConnectorCommand, IResultHandler {
        private RequestContext context;
        
        /// <summary>
        /// Held as a field rather than a local because OnDomainName must read the next token from
        /// it while ListDomains is still running.
        /// </summary>
        private RequestBuilder builder = null;
        /// <summary>
        /// The most recent domain name not yet pushed as a row; it is null until the first
        /// OnDomainName call.
        /// </summary>
        private string currentDomain = null;
        
        public string GetDefinition() {
            string definition;
            string[] parts = new string[5];
            parts[0] = "<rsb:info desc='Lists the available SimpleDb Domains.'>";
            parts[1] = AmazonProductSearch.AmazonNamespaceXml;
            parts[2] = "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />";
            
            parts[3] = ProcedureSupport.CommonInputs;
            
            parts[4] = "<input name=maxdomains  desc='The maximum number of domains you want returned. The range of this value is 1 to 100.' default='100'/><input name=nexttoken   desc='String that tells Amazon SimpleDB where to start the list of domain names. This value would come from a previous call to &apos;amazonDbListDomains&apos;.' /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=domain     desc='The name of the domain.' /><output name=nexttoken  desc='The next token for the list of domains. Returned only in the last item if the number of domains exceeds &apos;maxdomains&apos;. Can be passed into subsequents calls to &apos;amazonDbListDomains&apos; to retrieve more results.' /></rsb:info>";
            
            definition = string.Concat(parts);
            return definition;
        }
        
        /// <summary>
        /// Flow: configure the builder, apply the optional maxdomains and nexttoken inputs, call
        /// ListDomains (which drives OnDomainName), then flush the last held domain.
        /// </summary>
        public void Execute(RequestContext requestContext) {
            this.context = requestContext;
            builder = new RequestBuilder(this);
            
            builder.Config("TransferredRequest=On");
            
            string maxDomains, nextToken;
            
            bool skip = !RequestHelper.UsePlatformHttpClient();
            if (!skip) {
                RequestHelper.ConfigurePlatformHttpClient(requestContext, null);
                builder.Config("UsePlatformHTTPClient=true");
            }
            
            ProcedureSupport.ApplyConnectionSettings(requestContext, builder);
            
            // maxdomains is passed to the builder as raw config text with no range check here.
            // When it is empty the setting is not applied at all.
            maxDomains = requestContext.GetInput("maxdomains");
            skip = RequestHelper.IsNullOrEmpty(maxDomains);
            if (!skip) {
                builder.Config("MaxNumberOfDomains=" + maxDomains);
            }
            
            // An empty token is replaced with "" so that the case-insensitive comparison after the
            // call always has a non-null string on this side.
            nextToken = requestContext.GetInput("nexttoken");
            skip = RequestHelper.IsNullOrEmpty(nextToken);
            if (!skip) {
                builder.SetNextToken(nextToken);
            } else {
                nextToken = "";
            }
            
            try {
                // During this call OnDomainName runs once for each returned domain, pushing every
                // domain except the last.
                builder.ListDomains();
                
                AmazonProductSearch.LogTransfer(this.context, builder);
                
                // When no domain came back, currentDomain is still null and no row is pushed at
                // all.
                skip = currentDomain == null;
                if (!skip) {
                    this.context.SetOutput("domain", currentDomain);
                    // The builder's token is written only when it differs, ignoring case, from the
                    // token the caller sent. Example: input token "" and response token "abc"
                    // gives nexttoken "abc"; input "abc" and response "ABC" counts as equal and
                    // gives "".
                    skip = builder.GetNextToken().ToLower().Equals(nextToken.ToLower());
                    if (!skip) {
                        this.context.SetOutput("nexttoken", builder.GetNextToken());
                    } else {
                        this.context.SetOutput("nexttoken", "");
                    }
                    
                    // Pushes the held last domain, which OnDomainName never emits itself.
                    this.context.PushItem("Domain " + currentDomain, null);
                }
            } catch (System.Exception ex) {
                // On failure the transfer is passed to LogTransfer before a ConnectorException
                // built from the original exception is thrown.
                AmazonProductSearch.LogTransfer(this.context, builder);
                throw new ConnectorException(ex);
            }
        }
        
        public void OnIndexedValue(int index, string value) {
        }
        
        public void OnAttributeName(string name, string value) {
        }
        
        public void OnAttribute(string itemName, string name, string value) {
        }
        
        /// <summary>
        /// Trace for domains A, B, C: A is held; B arrives, so A is pushed and B is held; C
        /// arrives, so B is pushed and C is held. Execute then pushes C.
        /// </summary>
        public void OnDomainName(string name) {
            bool noDomain = currentDomain == null;
            if (!noDomain) {
                // Any exception while emitting the previous domain is swallowed, so that row is
                // lost but the listing continues.
                try {
                    this.context.SetOutput("domain", currentDomain);
                    // Rows pushed here carry whatever next token the builder reports at this
                    // moment, without the comparison against the input token that Execute applies
                    // to the last row.
                    this.context.SetOutput("nexttoken", builder.GetNextToken());
                    this.context.PushItem("Domain " + currentDomain, null);
                } catch (System.Exception) {
                }
            }
            // Always runs, even after a failed flush, so the new name always replaces the held
            // one.
            currentDomain = name;
        }
        
        public void OnItemName(string name) {
        }
        
        public void OnFinished(string nextToken) {
        }
        
        public void OnBinaryValue(byte[] data, string itemName, string name, string value, bool[] flags) {
        }
    }
    
    /// <summary>
    /// Writes name/value pairs onto a single item. Every attrs:* input becomes one queued
    /// attribute, and the request is sent only after all of them are queued.
    /// </summary>
    internal class PutAttributes : ConnectorCommand {
        public string GetDefinition() {
            string definition;
            string[] parts = new string[5];
            parts[0] = "<rsb:info desc='Puts attributes on a SimpleDb Domain.'>";
            parts[1] = AmazonProductSearch.AmazonNamespaceXml;
            
            parts[2] = "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey /><input name=domain desc='The name of the Amazon SimpleDb domain.' required=true source=simpledb_domain />";
            
            parts[3] = ProcedureSupport.CommonInputs;
            
            parts[4] = "<input name=itemname        desc='A unique item name for the row.' required=true /><input name=attrs:*         desc='The name/value pairs to add to the row.' required=true /><input name=map:*           desc='The map for the attributes.' /><input name=replace#        desc='A list of attributes that are to be replaced.' /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=success        desc='A boolean value indicating whether or not the put was successful.' /></rsb:info>";
            
            definition = string.Concat(parts);
            return definition;
        }
        
        /// <summary>
        /// Flow: configure the builder, queue an attribute for each attrs:* input with its replace
        /// flag and mapped name, then send everything in one PutAttributes call.
        /// </summary>
        public void Execute(RequestContext context) {
            RequestBuilder builder = new RequestBuilder();
            
            builder.Config("TransferredRequest=On");
            
            bool skip = !RequestHelper.UsePlatformHttpClient();
            if (!skip) {
                RequestHelper.ConfigurePlatformHttpClient(context, null);
                builder.Config("UsePlatformHTTPClient=true");
            }
            
            ProcedureSupport.ApplyConnectionSettings(context, builder);
            
            builder.SetDomain(context.GetInput("domain"));
            
            // The input names are looked up by pattern: attrs:* gives the attribute inputs, map:*
            // the name mappings, and replace# the list of attributes to replace.
            string[] attributeInputs = context.GetInputs().FindNames("attrs:*"), mapInputs = context.GetInputs().FindNames("map:*"), replaceInputs = context.GetInputs().FindNames("replace#");
            int attributeIndex = 0;
            
            // If FindNames returns null for attrs:*, the loop body never runs and PutAttributes is
            // still sent with nothing queued.
            for (; attributeInputs != null && attributeIndex < attributeInputs.Length; attributeIndex++) {
                // The flag is reset for every attribute, so a replace match for one name never
                // carries over to the next.
                bool replace = false;
                
                // Removes the attrs: prefix to get the bare attribute name; for example
                // "attrs:Color" becomes "Color".
                string attributeName = attributeInputs[attributeIndex].Replace("attrs:", "");
                
                int replaceIndex = 0;
                // Scans every replace# value with no early exit, comparing case-insensitively.
                // Example: replace# = "color" marks attrs:Color for replacement. A duplicate entry
                // just sets the already-true flag again.
                for (; replaceInputs != null && replaceIndex < replaceInputs.Length; replaceIndex++) {
                    skip = !context.GetInput(replaceInputs[replaceIndex]).ToLower().Equals(attributeName.ToLower());
                    if (!skip) {
                        replace = true;
                    }
                }
                
                // The stored name goes through ResolveAttributeName together with the map:* input
                // names. The value is read using the full attrs: input name, not the stripped one.
                builder.AddAttribute(ProcedureSupport.ResolveAttributeName(attributeName, mapInputs, context), context.GetInput(attributeInputs[attributeIndex]), replace);
            }
            
            try {
                // Only this call sends the request; the AddAttribute calls above only queue
                // attributes on the builder.
                builder.PutAttributes(context.GetInput("itemname"));
                
                AmazonProductSearch.LogTransfer(context, builder);
                
                context.SetOutput("success", "true");
                
                // One row is pushed with the item name in its title; success is never written as
                // "false", because failures leave by exception.
                context.PushItem("Attributes successfully put with ItemName " + context.GetInput("itemname"), null);
            } catch (System.Exception ex) {
                AmazonProductSearch.LogTransfer(context, builder);
                throw new ConnectorException(ex);
            }
        }
    }
    
    /// <summary>
    /// Runs a select query and emits one row per returned item. OnItemName emits the previous item
    /// when a new name arrives, and Execute emits the final item together with the next token.
    /// </summary>
    internal class QueryItems : ConnectorCommand, IResultHandler {
        private RequestContext context;
        
        /// <summary>
        /// The name of the item whose attributes are currently being collected into the context
        /// outputs; it is null until the first OnItemName call.
        /// </summary>
        private string currentItemName = null;
        
        public string GetDefinition() {
            string definition;
            string[] parts = new string[5];
            parts[0] = "<rsb:info desc='Retrieve items, and attributes, from a SimpleDB domain.'>";
            parts[1] = AmazonProductSearch.AmazonNamespaceXml;
            
            // This fragment also declares the meta prefix that the meta:itemname and
            // meta:nexttoken outputs use, so it must come before those outputs.
            parts[2] = "<ns prefix='meta' name='http://www.melmetro.com/ns?meta/' /><input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />";
            
            parts[3] = ProcedureSupport.CommonInputs;
            
            parts[4] = "<input name=query             desc='The query statement to be executed. See the Amazon SimpleDB documentation for syntax.' required='true' /><input name=nexttoken           desc='String that tells Amazon SimpleDB where to start the in the list of results. This value would come from a previous call to &apos;amazonDbQuery&apos;.' /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><output name=meta:itemname      desc='The name of the item.' /><output name=meta:nexttoken     desc='The next token for the query.  Returned only in the last item if the query results exceed the limits imposed by Amazon.' /><output name=*                  desc='Output varies depending on the &apos;query&apos; and the atttributes in the items retrieved.' /></rsb:info>";
            
            definition = string.Concat(parts);
            return definition;
        }
        
        /// <summary>
        /// Flow: configure the builder, apply the optional maxitems and nexttoken inputs, call
        /// Select (which drives OnItemName and OnAttribute), then flush the last item.
        /// </summary>
        public void Execute(RequestContext requestContext) {
            context = requestContext;
            RequestBuilder builder = new RequestBuilder(this);
            
            builder.Config("TransferredRequest=On");
            
            string query, nextToken, maxItems;
            
            bool skip = !RequestHelper.UsePlatformHttpClient();
            if (!skip) {
                RequestHelper.ConfigurePlatformHttpClient(requestContext, null);
                builder.Config("UsePlatformHTTPClient=true");
            }
            ProcedureSupport.ApplyConnectionSettings(requestContext, builder);
            query = requestContext.GetInput("query");
            
            nextToken = requestContext.GetInput("nexttoken");
            
            // maxitems is passed to the builder as raw config text when it is present; when it is
            // empty the setting is not applied.
            maxItems = requestContext.GetInput("maxitems");
            skip = RequestHelper.IsNullOrEmpty(maxItems);
            if (!skip) {
                builder.Config("MaxNumberOfItems=" + maxItems);
            }
            
            // The token is only applied when it is non-empty; unlike in ListDomains it is never
            // compared later, so no "" substitute is needed.
            skip = RequestHelper.IsNullOrEmpty(nextToken);
            if (!skip) {
                builder.SetNextToken(nextToken);
            }
            
            try {
                // During this call OnItemName and OnAttribute run for each returned item, and
                // every item except the last is pushed from OnItemName.
                builder.Select(query);
                
                AmazonProductSearch.LogTransfer(context, builder);
                
                // An empty held name means no item came back, so no row is pushed.
                skip = RequestHelper.IsNullOrEmpty(currentItemName);
                if (!skip) {
                    // Fills in an id output from the item name wherever the existing id value is
                    // empty. With several id values, each empty one at index i causes map:id =
                    // "id" and id# = the item name to be written.
                    skip = context.GetOutputs().Count("id") <= 1;
                    if (!skip) {
                        int i = 0;
                        for (; i < context.GetOutputs().Count("id"); i++) {
                            skip = !RequestHelper.IsNullOrEmpty(context.GetOutputs().GetValue("id", i));
                            if (!skip) {
                                context.SetOutput("map:id", "id");
                                context.SetOutput("id#", currentItemName);
                            }
                        }
                    } else {
                        // With at most one id value, the item name is written as id only when
                        // GetValue("id") reports it as empty.
                        skip = !RequestHelper.IsNullOrEmpty(context.GetOutputs().GetValue("id"));
                        if (!skip) {
                            context.SetOutput("map:id", "id");
                            context.SetOutput("id#", currentItemName);
                        }
                    }
                    context.SetOutput("meta:itemname", currentItemName);
                    // Only this final row receives the builder's next token; rows pushed from
                    // OnItemName receive "".
                    context.SetOutput("meta:nexttoken", builder.GetNextToken());
                    context.PushItem("Item " + currentItemName, null);
                }
            } catch (System.Exception ex) {
                AmazonProductSearch.LogTransfer(context, builder);
                throw new ConnectorException(ex);
            }
        }
        
        public void OnIndexedValue(int index, string value) {
        }
        
        public void OnAttributeName(string name, string value) {
        }
        
        /// <summary>
        /// Attributes are written onto the outputs of whichever item is held when they arrive, so
        /// they must come after their item's name and before the next name.
        /// </summary>
        public void OnAttribute(string itemName, string name, string value) {
            try {
                // The normalized name carries the value with a trailing "#", and map: records the
                // original name; an AttributeException drops just this attribute.
                string outputName = RequestHelper.NormalizeName(name);
                context.SetOutput("map:" + outputName, name);
                context.SetOutput(outputName + "#", value);
            } catch (AttributeException) {
            }
        }
        
        public void OnDomainName(string name) {
        }
        
        /// <summary>
        /// Trace for names X, X, Y: the first X is held; the second X equals the held name and is
        /// skipped; Y causes X to be pushed with an empty next token, and Y is then held.
        /// </summary>
        public void OnItemName(string name) {
            try {
                int i;
                // The held name is checked before Equals is called, so the first call, with
                // nothing held, never pushes a row.
                bool skip = RequestHelper.IsNullOrEmpty(currentItemName) || name.Equals(currentItemName);
                if (!skip) {
                    // The same id fill-in as in Execute, applied to the item being pushed: empty
                    // id values are replaced with that item's name.
                    skip = context.GetOutputs().Count("id") <= 1;
                    if (!skip) {
                        for (i = 0; i < context.GetOutputs().Count("id"); i++) {
                            skip = !RequestHelper.IsNullOrEmpty(context.GetOutputs().GetValue("id", i));
                            if (!skip) {
                                context.SetOutput("map:id", "id");
                                context.SetOutput("id#", currentItemName);
                            }
                        }
                    } else {
                        skip = !RequestHelper.IsNullOrEmpty(context.GetOutputs().GetValue("id"));
                        if (!skip) {
                            context.SetOutput("map:id", "id");
                            context.SetOutput("id#", currentItemName);
                        }
                    }
                    context.SetOutput("meta:itemname", currentItemName);
                    // Items pushed here are never the last one, so their next token is written as
                    // "".
                    context.SetOutput("meta:nexttoken", "");
                    context.PushItem("Item " + currentItemName, null);
                }
                // The new name is held even when it equals the old one, but only if no
                // AttributeException was thrown earlier; any other exception leaves this callback.
                currentItemName = name;
            } catch (AttributeException) {
            }
        }
        
        public void OnFinished(string nextToken) {
        }
        
        public void OnBinaryValue(byte[] data, string itemName, string name, string value, bool[] flags) {
        }
    }
    
    /// <summary>
    /// Shared base holding per-action state: input and output stores, the context, binary data, run
    /// and retry state, a response filter and connection settings.
    /// </summary>
    internal abstract class SimpleDbActionBase {
        /// <summary>
        /// Created once with the instance, so the inputs start empty and are never null.
        /// </summary>
        internal KeyValueStore inputs = new KeyValueStore();
        
        internal KeyValueStore outputs = new KeyValueStore();
        
        /// <summary>
        /// Defaults to "*", the same token the definitions use for their wildcard outputs.
        /// </summary>
        protected internal string wildcardName = "*";
        protected internal string contextName = null;
        
        /// <summary>
        /// Starts null; a subclass must assign it before CommitRequest or SetValue is called, since
        /// both use it directly.
        /// </summary>
        protected internal RequestContext context = null;
        
        protected internal byte[] binaryData = null;
        
        protected internal bool isRunning = false;
        
        protected internal int retryCount = 0;
        protected internal ResponseFilter responseFilter = null;
        
        internal ConnectionSettings settings = null;
        
        /// <summary>
        /// Virtual so that a subclass can change how a request is committed; the base simply
        /// forwards to context.Commit.
        /// </summary>
        protected internal virtual void CommitRequest() {
            context.Commit();
        }
        
        /// <summary>
        /// The base forwards each name/value pair straight to context.SetOutput, with no
        /// normalization or mapping of the name.
        /// </summary>
        protected internal virtual void SetValue(string name, string value) {
            context.SetOutput(name, value);
        }
    }
}
