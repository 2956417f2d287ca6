/*
 * One boolean member that takes two Por values.
 */
using ks0D4;

namespace ks230A
{
	internal interface PgH
	{
		bool rJ(Por A, Por A_1);
	}
}
