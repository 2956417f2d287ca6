/*
 * Stores two integers and an owner in the state's next table slot, calling PS instead once the
 * count reaches 100.
 */
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace cia160o
{
	internal partial class Fvq
	{
		private static void NU(Fvq.rV state, int first, int second, Fvq.rg owner)
		{
			Fvq.rq entry = new Fvq.rq();
			// Incrementing before the check means stored entries use slots 1 to 99.
			state.c += 1;
			bool flag = state.c >= 100;
			if (flag)
			{
				Fvq.PS(state, owner);
			}
			else
			{
				state.q[state.c] = entry;
				entry.f = first;
				entry.l = second;
				entry.w = owner;
			}
		}
	}
}
