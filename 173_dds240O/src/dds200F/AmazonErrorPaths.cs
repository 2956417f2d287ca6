/*
 * Holds fixed paths to the error code and message inside an ErrorResponse/Error document, and two
 * namespace declaration strings, one with the amz prefix and one default.
 */
using dds200F;

namespace dds200F 
{	internal class AmazonErrorPaths {
		public static string[] ErrorCodePaths = new string[] {"/ErrorResponse/Error/Code"};
		public static string[] ErrorMessagePaths = new string[] {"/ErrorResponse/Error/Message"};
		public static string PrefixedNamespace = "<ns prefix='amz' name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
		public static string DefaultNamespace = "<ns name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
		private AmazonErrorPaths() {
		}
	}
}
