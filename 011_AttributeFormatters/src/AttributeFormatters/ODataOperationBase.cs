/*
 * Holds shared description fragments and one settings step for OData operations. Static strings
 * supply the namespace, the common input list and two output lists for operations to combine into
 * their own markup. BuildContentTypeInput creates the content type input with an
 * operation-specific default. ApplyODataSettings copies two inputs onto odataSettings.
 */
namespace AttributeFormatters
{
    internal class ODataOperationBase
    {
        /// <summary>
        /// Nothing in this class assigns it, yet ApplyODataSettings dereferences it, so it must be
        /// set before that call.
        /// </summary>
        protected internal ODataService odataSettings;
        public static string ODataNamespaceDescription = "<ns prefix='odata' name='http://www.melmetro.com/ns?OdataOps/v2/' />";
        /// <summary>
        /// Besides connection inputs, the list declares the OAuth token, secret, client id and
        /// version under the same lowercase names that MapOAuthParameters writes.
        /// </summary>
        public static string ODataInputDescription = "<input name='baseurl'        desc='The base url of the OData service. Also known as the service document.' source='odata_baseurl' /><input name='user'           desc='Username to log in with.' source='odata_user' /><input name='password'       desc='Password to log in with.' source='odata_password' /><input name='authscheme'     desc='The type of authentication scheme to use. Available values are BASIC, NTLM, and DIGEST.' values='NONE,BASIC,NTLM,DIGEST,PROPRIETARY,NEGOTIATE' /><input name='kerberosspn'    desc='The Service Principal Name for the Kerberos Domain Controller.' /><input name='token'          desc='The OAuth token if OAuth is beign used.' /><input name='token_secret'   desc='The OAuth token secret if OAuth is beign used.'/><input name='client_id'      desc='The OAuth client id if OAuth is being used.'/><input name='client_secret'  desc='The OAuth client secret if OAuth is being used.'/><input name='version'        desc='The OAuth version if OAuth is being used.' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name='odataversion'   desc='The version of OData to use. Different versions of OData use different syntax.'/><input name='verbosity'      desc='An integer describing the level of logging detail to use.'/><input name='format'         desc='The format to use in requests and for posting data. Enter either xml or json.' default='xml' /><input name='charset'        desc='The character set if you want to explicitly set the character encoding when reading data. For example, UTF-8.' default='UTF-8'/><input name='customurlparams'    desc='A string input for any custom query parameters that should be included in the url. Enter them in the form a=b&c=d&e=....'/><input name='customheaders'    desc='A string input for any custom headers that should be included in requests. Enter them in the form header1=value \r\n header2=value2...'/>";
        /// <summary>
        /// The value is inserted unchanged inside single quotes; for example, application/json
        /// produces default='application/json'.
        /// </summary>
        protected internal static string BuildContentTypeInput(string contentType)
        {
            string input = "<input name='contenttype'    desc='The content type to use when querying and posting data to the OData source.' default='" + contentType + "' />";
            return input;
        }

        /// <summary>
        /// Only non-empty inputs override settings. An empty or missing odataversion or format
        /// leaves the value already in odataSettings unchanged. Each input is read twice: once for
        /// the test and once for the value.
        /// </summary>
        protected internal void ApplyODataSettings(IExecutionContext context)
        {
            bool flag = ParseHelper.IsEmpty(context.GetInput("odataversion"));
            if (!flag)
            {
                this.odataSettings.SetODataVersion(context.GetInput("odataversion"));
            }
            flag = ParseHelper.IsEmpty(context.GetInput("format"));
            if (!flag)
            {
                this.odataSettings.SetDataFormat(context.GetInput("format"));
            }
        }

        /// <summary>
        /// The two output lists are identical except that CompactOutputDescription omits entityset.
        /// </summary>
        public static string ODataOutputDescription = "<output name=entityname       desc='The name of the entity.' /><output name=entityset        desc='The entity set that contains the entity.' /><output name=key              desc='The id field of the table.' /><output name=name#            desc='A list of names of properties for the entity.' /><output name=type#            desc='The type of property. In the same order as name#' /><output name=nullable#        desc='Whether or not the property is nullable.' />";
        public static string CompactOutputDescription = "<output name=entityname       desc='The name of the entity.' /><output name=key              desc='The id field of the table.' /><output name=name#            desc='A list of names of properties for the entity.' /><output name=type#            desc='The type of property. In the same order as name#' /><output name=nullable#        desc='Whether or not the property is nullable.' />";
    }
}
