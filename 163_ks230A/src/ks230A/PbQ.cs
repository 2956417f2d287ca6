/*
 * One void member that accepts a Pbd.
 */
using ks0D4;

namespace ks230A
{
	internal interface PbQ
	{
		void JB(Pbd A);
	}
}
