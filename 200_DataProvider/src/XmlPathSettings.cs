/*
 * Holds fixed lookup paths for reading error responses. There are code and message paths for XML
 * bodies and a message path for JSON bodies. Two namespace declaration snippets point at the same
 * namespace, one binding the amz prefix and one with no prefix.
 */
namespace DataProvider {
internal class XmlPathSettings {
   static XmlPathSettings() {
      ErrorCodePaths = new string[]{"/ErrorResponse/Error/Code"};
      ErrorMessagePaths = new string[]{"/ErrorResponse/Error/Message"};
      MessagePaths = new string[]{"/json/Message"};

      AmazonNamespaceWithPrefix = "<ns prefix='amz' name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
      AmazonNamespace = "<ns " + "name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
   }

   XmlPathSettings() {
   }

   public static string[] ErrorCodePaths;  //when content-type is xml

   public static string[] ErrorMessagePaths;  //when content-type is xml

   public static string[] MessagePaths;  //when content-type is json

   public static string AmazonNamespaceWithPrefix;

   public static string AmazonNamespace;
}

}
