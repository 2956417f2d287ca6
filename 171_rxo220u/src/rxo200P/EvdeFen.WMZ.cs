using EvdeFen;

using System.Data.Common;
using System.Data.SqlTypes;
using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Processes creates on the adls server at the path.
    /// </summary>
    internal sealed class WMZ
    {
        /* @category Member declarations */
        private readonly WMU g_util;
        /// <summary>
        /// Parsed by WTi.ds.r into the parts used to build the URL.
        /// </summary>
        private readonly string g_subscriptionId;

        /* @category constructors */
        /// <summary>
        /// Set the provided REST connection parameter.
        /// </summary>
        /// <param name="util">Provide REST privilege to execute.</param>
        /// <param name="subscriptionId">Subscription id used for the query.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public WMZ(WMU util, string subscriptionId)
        {
            this.g_util = util;
            this.g_subscriptionId = subscriptionId;
        }

        /* @category Api methods */
        /* @method	doCreate */
        /// <summary>
        /// Create REST API methods.
        /// </summary>
        /// <param name="source">Copy source.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void F(iBq source)
        {
            // The subscription id is parsed like a path into group, path and query parts.
            WTi.ds spec = WTi.ds.r(g_subscriptionId);

            // Falls back to the account property when the parsed group is empty, as in WTk.
            string resourceGroup = LF.Cp(spec.Y, source.bP("account"));
            string path = WTi.c(g_subscriptionId, resourceGroup);
            string url = WTi.e(spec.P, spec.o, false);

            iPF contentHeaders = WTi.F();
            // The URL is the resource path followed by the request part.
            string urlToPass = path + url;

            // Sent with PUT through r(), so only the response headers are kept.
            g_util.r(source, urlToPass, resourceGroup, "PUT", contentHeaders);
        }
    }
}
