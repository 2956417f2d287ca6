/*
 * Defines an internal subclass whose only constructor passes an integer code and a message
 * unchanged to its base class.
 */
using cdCiD;
using System.Data.Common;
using System.IO.Compression;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace cao220w
{
	internal class CodeMessage : lei
	{
		public CodeMessage(int code, string message) : base(code, message)
		{
		}
	}
}
