/*
 * One void member taking an lFk.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface PFd
	{
		void Gf(lFk A);
	}
}
