/*
 * Keeps a private static reference to the ASCII encoding, and construction does nothing else.
 */
using System.Text;

namespace DataProvider
{
	internal class TextEncodings
	{
		private static readonly Encoding ascii = Encoding.ASCII;

		public TextEncodings()
		{
		}
	}
}
