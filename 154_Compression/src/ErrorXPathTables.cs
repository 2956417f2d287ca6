/*
 * Two static tables of path strings that name where an error message or an error code can sit in a
 * response. They cover JSON parsed under a /json root as well as XML roots such as /error, /entry
 * and /feed.
 */
using Compression;

namespace Compression
{
    internal class ErrorXPathTables
    {
        /// <summary>
        /// Covers the odata.error and error shapes with their inner-error variants, plus errors
        /// wrapped in an Atom entry or feed.
        /// </summary>
        public static string[] errorMessageXPaths = new string[15]
        {
            "/json/errorMessage",
            "/json/odata.error/message/value",
            "/json/odata.error/innererror/value",
            "/json/odata.error/innererror/message",
            "/json/error/message",
            "/json/error/innererror/internalexception/message",
            "/json/error/innererror/value",
            "/json/error/innererror/message",
            "/json/error/message/value",
            "/error/message",
            "/error/innererror/message",
            "/entry/content/properties/error/message",
            "/entry/content/properties/error/innererror/message",
            "/feed/error/message",
            "/feed/error/innererror/message"
        };

        public static string[] errorCodeXPaths = new string[7]
        {
            "/json/errorHttpCode",
            "/json/odata.error/code",
            "/json/error/code",
            "/json/error/error_code",
            "/error/code",
            "/error/innererror/code",
            "/error/error_code"
        };
    }
}
