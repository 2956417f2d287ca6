/*
 * Holds an ASCII encoding in a private static read-only field.
 */
using System.Text;

namespace GmailConnector
{
	internal class EncodingHolder
	{
		private static readonly Encoding DefaultEncoding = Encoding.ASCII;
	}
}
