/*
 * Holds two strings, Primary and Secondary, both starting empty.
 */
namespace Compression
{
	internal class ODataTextPair
	{
		public string Primary = "";

		public string Secondary = "";
	}
}
