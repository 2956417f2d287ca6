/*
 * Holds static XPath expressions for the code and the message of an ErrorResponse document, and
 * two namespace declaration strings, one with the amz prefix and one without; the private
 * constructor stops instances being made.
 */
using System.Net.Security;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Media;
using System.Management;

namespace frp220H
{
	internal class AmazonErrorPaths
	{
		public static string[] k = new string[]
		{
			"/ErrorResponse/Error/Code"
		};
		public static string[] Y = new string[]
		{
			"/ErrorResponse/Error/Message"
		};
		public static string J = "<ns prefix='amz' name='http://www.vendor.example/ns?AmazonOps/v1/'/>";
		public static string f = "<ns name='http://www.vendor.example/ns?AmazonOps/v1/'/>";
		private AmazonErrorPaths()
		{
		}
	}
}
