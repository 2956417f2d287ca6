using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;


namespace rxo200P
{
    /// <summary>
    /// Processes REST requests and reads response results to get the result information.
    /// </summary>
    internal sealed class WMU
    {

        /* @category Member declarations */
        private readonly @is g_logger;
        /// <summary>
        /// Holds the last response so F(), s() and U() can act on it after the call has returned.
        /// </summary>
        private iP g_response;


        /* @category constructors */
        /// <summary>
        /// Initializes to a logger to log messages.
        /// </summary>
        /// <param name="logger">Logger to log messages.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public WMU(@is logger)
        {
            // The logger is only attached to requests sent through r().
            g_logger = logger;
        }


        /* @category REST HTTP Processing */
        /// <summary>
        /// Processes the REST request for a target URI with some HTTP properties.
        /// </summary>
        /// <param name="properties">Connection configuration parameters that indicate the HTTP properties of the request.</param>
        /// <param name="baseUrl">The base URL of the REST server.</param>
        /// <param name="path">The file/folder path portion of the URL to call against.</param>
        /// <param name="method">The HTTP method for the REST request.</param>
        /// <param name="headerProps">HTTP request header.</param>
        /// <returns>A String containing the REST response.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string Y(iBq properties, string baseUrl, string path, string method, iPF headerProps)
        {
            // Same as B with no request body.
            return this.B(properties, baseUrl, path, method, headerProps, null);
        }

        /* @category REST HTTP Processing */
        /// <summary>
        /// Processes the REST request for a target URI with some HTTP properties.
        /// </summary>
        /// <param name="properties">Connection configuration parameters that indicate the HTTP properties of the request.</param>
        /// <param name="baseUrl">The base URL of the REST server.</param>
        /// <param name="path">The file/folder path portion of the URL to call against.</param>
        /// <param name="method">The HTTP method for the REST request.</param>
        /// <param name="headerProps">HTTP request header.</param>
        /// <param name="content">Any content in bytes for the body of the request.</param>
        /// <returns>A String containing the REST response.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public string B(iBq properties, string baseUrl, string path, string method, iPF headerProps, byte[] content)
        {
            // Every call replaces g_response, so F() only ever reports headers from the latest
            // call.
            Wi request = J(properties, baseUrl, path, method, headerProps);
            WF responseParser = new WF();
            g_response = new iP(request);
            // The body is only attached when given; null sends none.
            if (content != null)
                g_response.W(content);
            try
            {
                // The response is released in finally whether parsing succeeds or throws.
                return responseParser.m(g_response, method);
            }
            finally
            {
                g_response.g();
            }
        }

        /// <exception cref="ebj">NTLM authentication scheme failed - merely wrapper for generic exception.</exception>
        /* @category REST HTTP Processing */
        /// <summary>
        /// Processes the REST request for a target URI with some HTTP properties.
        /// </summary>
        /// <param name="properties">Connection configuration parameters that indicate the HTTP properties of the request.</param>
        /// <param name="baseUrl">The base URL of the REST server.</param>
        /// <param name="path">The file/folder path portion of the URL to call against.</param>
        /// <param name="method">The HTTP method for the REST request.</param>
        /// <param name="headerProps">HTTP request header.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void r(iBq properties, string baseUrl, string path, string method, iPF headerProps)
        {
            // Unlike B, this sends without parsing a body and with the logger attached.
            Wi request = J(properties, baseUrl, path, method, headerProps);
            g_response = new iP(request);
            g_response.p(g_logger);
            try
            {
                g_response.s(method);
            }
            finally
            {
                g_response.g();
            }
        }

        /// <summary>
        /// Builds a request with authentication: a bearer token first, then a signed access key,
        /// then a shared access signature added to the URL.
        /// </summary>
        private Wi J(iBq properties, string baseUrl, string path, string method, iPF headerProps)
        {
            Wi request = new Wi(properties);
            request.Av(baseUrl);
            // Resets this setting to null on every new request.
            request.ld((string)null);
            // 10000000 is passed to Ap on every request; this helper sets nothing else for it.
            request.Ap(10000000);

            string token = properties.bP("token");

            string accessKey = properties.bP("AccessKey");
            string azureSharedSignature = properties.bP("AzureSharedAccessSignature");

            // Only the first non-empty credential is used; later ones are ignored when an earlier
            // one is set.
            if (!LF.Sk(token))
            {
                request.k("Bearer " + token);
            }
            else if (!LF.Sk(accessKey))
            {
                // The signature covers path, base URL, method and headers, so headers changed
                // after this point would not match it.
                request.k(WTi.e(accessKey, path, baseUrl, method, "", "", headerProps));
            }
            else if (!LF.Sk(azureSharedSignature))
            {
                // A leading "?" is dropped so the signature is not added as "??".
                if (azureSharedSignature.StartsWith("?"))
                {
                    azureSharedSignature = iPV.V(azureSharedSignature, 1);
                }
                if (LF.PA(baseUrl, "?", true))
                {
                    baseUrl = baseUrl + "&";
                }
                else
                {
                    baseUrl = baseUrl + "?";
                }
                baseUrl = baseUrl + azureSharedSignature;
                request.Av(baseUrl);
            }

            // Extra headers are set after authentication; a header with the same name may
            // overwrite the authorization one.
            if (headerProps != null)
            {
                iTU keys = LF.eS(headerProps);
                while (keys.NH())
                {
                    string key = (string)keys.Nf();
                    request.l(key, (string)headerProps.t(key));
                }
            }
            return request;
        }

        /// <summary>
        /// Get the last properties used for the REST call.
        /// </summary>
        /// <returns>Properties for the last REST call.</returns>
        public iPF F()
        {
            // Returns null before any call has been made.
            if (g_response != null)
            {
                return g_response.U();
            }
            return null;
        }

        /// <summary>
        /// Release the response object if one exists (based on the last REST call), if exception occurs, move on.
        /// </summary>
        public void s()
        {
            if (g_response != null)
            {
                // Releasing an already released response depends on g(); the finally blocks above
                // may already have released it.
                g_response.g();
            }
        }

        /// <summary>
        /// Release the input stream from the last REST request if one exists (based on the last REST call), if exception occurs, move on.
        /// </summary>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void U()
        {
            // Only the input stream is released; the response object itself is kept.
            if (g_response != null)
                g_response.X();
        }
    }
}
