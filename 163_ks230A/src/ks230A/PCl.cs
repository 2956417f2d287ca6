/*
 * One void member taking a Pjo and a PQi.
 */
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface PCl
	{
		void W(Pjo A, PQi A_1);
	}
}
