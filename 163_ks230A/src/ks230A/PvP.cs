/*
 * Three members take a string first; xf takes the same value type that Ve returns.
 */
using ks0D4;

namespace ks230A
{
	internal interface PvP
	{
		void xf(string A, wa A_1);

		wa Ve(string A);

		void VQ(string A);

		void II();
	}
}
