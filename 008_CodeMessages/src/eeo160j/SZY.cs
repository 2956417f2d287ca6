/*
 * Returns another SZY for a name, or an SZX for a name and an index.
 */
namespace eeo160j
{
	internal interface SZY
	{
		SZY qy(string name);

		SZX Wc(string name, int index);
	}
}
