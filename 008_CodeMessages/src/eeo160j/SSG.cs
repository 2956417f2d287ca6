/*
 * Declares members taking SwF items, plus index lookups returning integers, exceptions and Scc
 * lists.
 */
using System;

namespace eeo160j
{
	internal interface SSG
	{
		void DO(SwF item);

		void jW(SwF item, SlF<Scc> items);

		void yT();

		int[] yB();

		int DK(int index);

		Exception Dz(int index);

		SlF<Scc> yR(int index);

		int yW();
	}
}
