/*
 * Publishes two fixed path lists, filled once by the static constructor before the class is first
 * used: 15 for error messages and 7 for error codes.
 */
namespace DataProvider.Metadata {
    internal class ErrorXPathTable {
        public static string[] ErrorMessageXPaths;
        public static string[] ErrorCodeXPaths;
        static ErrorXPathTable() {
            string[] paths = new string[15];
            // Message paths cover JSON payloads under /json, including odata.error and error forms
            // with inner errors. They then cover the XML roots /error,
            // /entry/content/properties/error and /feed/error.
            paths[0] = "/json/errorMessage";
            paths[1] = "/json/odata.error/message/value";
            paths[2] = "/json/odata.error/innererror/value";
            paths[3] = "/json/odata.error/innererror/message";
            paths[4] = "/json/error/message";
            paths[5] = "/json/error/innererror/internalexception/message";
            paths[6] = "/json/error/innererror/value";
            paths[7] = "/json/error/innererror/message";
            paths[8] = "/json/error/message/value";
            paths[9] = "/error/message";
            paths[10] = "/error/innererror/message";
            paths[11] = "/entry/content/properties/error/message";
            paths[12] = "/entry/content/properties/error/innererror/message";
            paths[13] = "/feed/error/message";
            paths[14] = "/feed/error/innererror/message";
            ErrorMessageXPaths = paths;
            paths = new string[7];
            // Code paths cover only the /json and /error roots, under both code and error_code
            // names.
            paths[0] = "/json/errorHttpCode";
            paths[1] = "/json/odata.error/code";
            paths[2] = "/json/error/code";
            paths[3] = "/json/error/error_code";
            paths[4] = "/error/code";
            paths[5] = "/error/innererror/code";
            paths[6] = "/error/error_code";
            ErrorCodeXPaths = paths;
        }
    }
}
