/*
 * Holds fixed lookup paths and namespace declarations for reading service responses. It has paths
 * to the error code and message in an XML ErrorResponse and to the message in a JSON body, plus
 * one namespace declaration with the amz prefix and one without. The static constructor sets all
 * values once.
 */
namespace ApiScript.Translation
{
    internal class ResponsePaths
    {
        public static string[] ErrorCodePaths;
        public static string[] ErrorMessagePaths;
        public static string[] JsonMessagePaths;
        public static string NamespacePrefixed;
        public static string NamespaceDefault;

        private ResponsePaths()
        {
        }

        static ResponsePaths()
        {
            ErrorCodePaths = new string[1] { "/ErrorResponse/Error/Code" };
            ErrorMessagePaths = new string[1] { "/ErrorResponse/Error/Message" };
            JsonMessagePaths = new string[1] { "/json/Message" };
            NamespacePrefixed = "<ns prefix='amz' name='http://www.vendor.example/ns?AmazonOps/v1/'/>";
            NamespaceDefault = "<ns name='http://www.vendor.example/ns?AmazonOps/v1/'/>";
        }
    }
}
