/*
 * One void member taking a PoS and one further argument.
 */
using System.Security.Cryptography.X509Certificates;
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface Pwa
	{
		void rM(PoS A, gy A_1);
	}
}
