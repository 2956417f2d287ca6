/*
 * One void member taking an int.
 */
using ks0D4;

namespace ks230A
{
	internal interface Pyr
	{
		void Ju(int A);
	}
}
