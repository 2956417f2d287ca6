/*
 * Two public strings, U and O, both starting empty.
 */
using cosmos;
namespace cos160A
{
	internal sealed class MGW
	{
		public string U=
"";
		public string O=
"";
		public MGW()
		{
		}
	}
}
