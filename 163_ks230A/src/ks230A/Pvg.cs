/*
 * One member that returns a Pij for a PdM.
 */
using ks0D4;

namespace ks230A
{
	internal interface Pvg
	{
		Pij Vp(PdM A);
	}
}
