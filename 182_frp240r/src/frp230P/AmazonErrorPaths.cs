/*
 * Holds fixed lookup paths for the error code and message in an XML ErrorResponse document and for
 * Message in a JSON response, plus two declarations of one namespace, with and without the amz
 * prefix. All are set once by the static constructor.
 */
using System;
using System.Security.Cryptography;
namespace frp230P {
	internal class AmazonErrorPaths {
		public static string[] ErrorCodePaths, ErrorMessagePaths, JsonMessagePaths;
		public static string PrefixedNamespace, DefaultNamespace;
		private AmazonErrorPaths() {
		}
		static AmazonErrorPaths() {
			ErrorCodePaths = new String[] {
				"/ErrorResponse/Error/Code"
			};
			ErrorMessagePaths = new String[] {
				"/ErrorResponse/Error/Message"
			};
			JsonMessagePaths = new String[] {
				"/json/Message"
			};
			PrefixedNamespace = "<ns prefix='amz' name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
			DefaultNamespace = "<ns name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
		}
	}
}
