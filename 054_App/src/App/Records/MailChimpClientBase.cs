/*
 * Shared base for the MailChimp request handlers: it holds the input descriptors and API base
 * URLs, sends one authenticated HTTP request, and turns the JSON reply into rows. Handlers call
 * SendRequest with a finished URL and then pass its string result to BuildResponseSchema, which
 * reads the column, aggregate and xpath inputs from the same RequestContext. GetDataCenter is a
 * separate static call that asks the OAuth metadata endpoint which datacenter a token belongs to.
 * WriteLog serves SendRequest and does nothing unless a logfile is set.
 */
namespace App.Records {

    internal class MailChimpClientBase {
        public static string NamespaceDeclaration = "<ns prefix='mc' name='http://www.connector.example/ns?MailChimpOps/v1/' />";
        public static string OAuthTokenInput = "<input name=oauthaccesstoken            desc='The OAuth Access Token.' />";
        public static string MultiItemInput = "<input name=multiitemresponse            desc='Whether or not multiple items are returned (i.e. an array).' />";
        /// <summary>
        /// One descriptor string built by concatenation: OAuthTokenInput and MultiItemInput first,
        /// then the timeout, firewall, proxy, logfile and sslcert inputs.
        /// </summary>
        public static string CommonInputs = OAuthTokenInput + MultiItemInput + "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>";
        public static string ApiVersion = "3.0";
        /// <summary>
        /// {dc} is a placeholder that the request handlers replace with the datacenter value before
        /// they append the resource path.
        /// </summary>
        public static string ApiBaseUrl = "https://{dc}.api.mailchimp.com/" + ApiVersion;
        public static string MandrillBaseUrl = "https://mandrillapp.com/api/1.0";

        /// <summary>
        /// Returns the raw response text. Errors caught below leave as MailChimpException,
        /// ApiException or ItemNotFoundException.
        /// </summary>
        public string SendRequest(RequestContext context, string url, string body, string method) {
            string accessToken = context.dc("oauthaccesstoken");
            string apiKey = context.dc("apikey");
            ParameterCollection settings;
            HttpRequestBuilder request;
            HttpExecutor executor;
            HttpResponseReader reader;
            string response;
            bool valid;
            // The request is refused only when three conditions hold together: XE holds for the
            // access token, XE holds for the API key, and Nv gives false for usetransactionalapi.
            // So a transactional call can go ahead without either credential.
            valid = !(PropertyChecker.XE(accessToken) && PropertyChecker.XE(apiKey) && !PropertyChecker.Nv(context.dc("usetransactionalapi"), false));
            if (!valid) {
                throw new MailChimpException("MailChimp Error", "An OAuth Access Token or API Key are required for all requests to MailChimp.");
            }
            settings = context.wu();
            PropertyChecker.IE(context.nw(), settings, false);
            // When XE does not hold for the API key, the key is sent as the password with the
            // literal user name apikey. This is independent of the OAuth header set below, so both
            // can go out on the same request.
            valid = PropertyChecker.XE(apiKey);
            if (!valid) {
                settings.Eu("user", "apikey");
                settings.Eu("password", apiKey);
            }
            request = new HttpRequestBuilder(settings);
            request.mv(url);
            valid = PropertyChecker.XE(accessToken);
            if (!valid) {
                request.i("OAuth " + accessToken);
            }
            executor = new HttpExecutor(request);
            reader = new HttpResponseReader();
            // The body is logged at level 3 and then attached; when XE holds for the body, the
            // request carries none.
            valid = PropertyChecker.XE(body);
            if (!valid) {
                WriteLog(context, "Request: " + body, 3);
                executor.N(body);
            }
            response = "";

            // The content-type check throws inside this same try. A reply whose g() lacks json
            // therefore goes through the error branch below, just like a failed call.
            try {
                try {
                    response = reader.m(executor, method.ToUpper());
                    valid = executor.g() != null && executor.g().Contains("json");
                    if (!valid) {
                        throw new MailChimpException("MailChimp Error", "Invalid response content received from server.");
                    }
                } catch (MailChimpException error) {
                    // ApiException is rethrown untouched. Any other MailChimpException leads to an
                    // attempt to read the error body through reader.v().
                    valid = !(error is ApiException);
                    if (!valid) {
                        throw error;
                    }
                    // If XE holds for the error body, or reading it throws, the result is a
                    // MailChimpException that joins the original message and the inner one. This
                    // includes the exception thrown just below.
                    try {
                        response = reader.v();
                        valid = !PropertyChecker.XE(response);
                        if (!valid) {
                            throw new MailChimpException("MailChimp Error", error.Message);
                        }
                        WriteLog(context, "Error Response: " + response, 3);
                    } catch (MailChimpException inner) {
                        throw new MailChimpException("MailChimp Error", error.Message + " " + inner.Message);
                    }
                    // A 404 from Y(), or an error message that P matches against the
                    // no-message-with-id text, becomes ItemNotFoundException instead of
                    // MailChimpException.
                    valid = executor.Y() != 404 && !(PropertyChecker.P(PropertyChecker.ma(error), "[error] No message exists with the id", true));
                    if (!valid) {
                        throw new ItemNotFoundException("");
                    }
                    throw new MailChimpException("MailChimp Error", error.Message);
                }
            } finally {
                // N() runs on every path, whether the call succeeds or throws.
                executor.N();
            }
            return response;
        }

        /// <summary>
        /// Checks the response, then configures an XmlResponseBuilder with repeat, column and
        /// aggregate paths and feeds it the response.
        /// </summary>
        public void BuildResponseSchema(string response, RequestContext context) {
            string operation = context.dc("operation") != null ? context.dc("operation").ToLower() : "";
            string xpath;
            XmlResponseBuilder builder;
            ItemList<string> repeatPaths;
            KeyValueStore columnPaths;
            KeyValueStore aggregatePaths;
            string[] columns;
            string[] columnXPaths;
            string[] aggregates;
            string[] aggregateXPaths;
            int index;
            bool valid;
            // An empty response is accepted only for the mailchimpdelete and mailchimpadd
            // operations. The operation is lower-cased first; a null operation becomes an empty
            // string, so it never matches either one.
            valid = operation.Equals("mailchimpdelete") || operation.Equals("mailchimpadd") || !PropertyChecker.XE(response);
            if (!valid) {
                throw new MailChimpException("MailChimp Error", "There was a problem getting the response from MailChimp.  Response is null or empty.");
            }
            // mailchimpdelete returns here without building anything.
            valid = !operation.Equals("mailchimpdelete");
            if (!valid) {
                return;
            }
            // xpath is used only when Nv is true for multiitemresponse, and it is lower-cased.
            // Otherwise every path sits directly under /json.
            xpath = PropertyChecker.Nv(context.dc("multiitemresponse"), false) ? context.dc("xpath").ToLower() : "";
            builder = new XmlResponseBuilder(context);
            builder.Y("application/json");
            repeatPaths = new ItemList<string>();
            columnPaths = new KeyValueStore();
            aggregatePaths = new KeyValueStore();
            repeatPaths.Add("/json/" + xpath);
            columns = PropertyChecker.IY(context.dc("columns"), true, ',');
            columnXPaths = PropertyChecker.IY(context.dc("columnxpaths"), true, ',');
            aggregates = PropertyChecker.IY(context.dc("aggregates"), true, ',');
            aggregateXPaths = PropertyChecker.IY(context.dc("aggregatexpaths"), true, ',');
            // Columns pair with column xpaths, and aggregates with aggregate xpaths, by position,
            // so each pair of lists must be the same length.
            valid = columns.Length == columnXPaths.Length && aggregates.Length == aggregateXPaths.Length;
            if (!valid) {
                throw new MailChimpException("MailChimpException", "The number of columns must match the number of XPaths.");
            }
            // Example: xpath lists, column xpath id and column id map /json/lists/id to id. With
            // an empty xpath, the same entry maps /json/id.
            for (index = -1; ++index < columns.Length;) {
                columnPaths.o("/json/" + (xpath.Equals("") ? "" : xpath + "/") + columnXPaths[index], columns[index]);
            }
            for (index = -1; ++index < aggregates.Length;) {
                aggregatePaths.o("/json/" + (xpath.Equals("") ? "" : xpath + "/") + aggregateXPaths[index], aggregates[index]);
            }
            // These settings, including the sub-repeat paths, are applied before N receives the
            // response together with the column and repeat paths.
            builder.C(false);
            builder.g(aggregatePaths);
            this.ApplySubRepeatElements(builder, context);
            builder.N(response, columnPaths, repeatPaths, false);
        }

        /// <summary>
        /// Splits subRepeatElementXPaths with ND on commas and passes the pieces to builder.o. When
        /// XE holds for the input, the builder is left as it is.
        /// </summary>
        private void ApplySubRepeatElements(XmlResponseBuilder builder, RequestContext context) {
            string paths = context.dc("subRepeatElementXPaths");
            ItemList<string> list;
            string[] parts;
            string path;
            int index;

            if (!PropertyChecker.XE(paths)) {
                list = new ItemList<string>();
                parts = PropertyChecker.ND(paths, ",");
                for (index = -1; ++index < parts.Length;) {
                    path = parts[index];
                    list.Add(path);
                }
                builder.o(list);
            }
        }

        /// <summary>
        /// Writes only when XE does not hold for the logfile input; SendRequest logs its bodies at
        /// level 3.
        /// </summary>
        public void WriteLog(RequestContext context, string message, int level) {
            string logFile = context.dc("logfile");
            if (!PropertyChecker.XE(logFile)) {
                Logger.C(logFile).P(level, message);
            }
        }

        /// <summary>
        /// Asks the OAuth metadata endpoint for the token's datacenter. The request uses the
        /// connection's Vq() value as its connectionpoolkey, and the OAuth header is added only
        /// when XE does not hold for the token.
        /// </summary>
        public static string GetDataCenter(RequestContext context, string accessToken) {
            ParameterCollection settings = context.wu();
            PropertyChecker.IE(context.nw(), settings, true);
            ConnectionSettings connection = (ConnectionSettings)context.dZ("connection");
            settings.Eu("connectionpoolkey", connection.Vq());
            HttpRequestBuilder request = new HttpRequestBuilder(settings);
            request.mv("https://login.mailchimp.com/oauth2/metadata");
            HttpExecutor executor;
            HttpResponseReader responseReader;
            JsonReader reader;
            string value;
            string dataCenter;
            bool missing;
            missing = PropertyChecker.XE(accessToken);
            if (!missing) {
                request.i("OAuth " + accessToken);
            }
            executor = new HttpExecutor(request);
            responseReader = new HttpResponseReader();
            try {
                reader = new JsonReader();
                reader.K(true);
                reader.P(responseReader.F(executor));
                // A value is returned only when r is true for /json/dc/. Otherwise, or on any
                // MailChimpException, the caller gets the same generic error, and N() runs on
                // every path.
                missing = !reader.r("/json/dc/");
                if (!missing) {
                    reader.l("/json/dc/");
                    value = reader.H();
                    dataCenter = TextUtil.U(value, 1, value.Length - 1);
                    return dataCenter;
                }
                throw new MailChimpException("MailChimp Error", "Error retriving API endpoint information.");
            } catch (MailChimpException) {
                throw new MailChimpException("MailChimp Error", "Error retriving API endpoint information.");
            } finally {
                executor.N();
            }
        }
    }
}
