/*
 * Holds two strings, w and P, both starting empty.
 */
namespace belmelia
{
	internal class Qpd
	{
		public string w = "";

		public string P = "";
	}
}
