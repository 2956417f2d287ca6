/*
 * Takes three strings in one member, and returns an SZX for a name and an index.
 */
namespace eeo160j
{
	internal interface SZV
	{
		void xI(string first, string second, string third);

		SZX Wa(string name, int index);
	}
}
