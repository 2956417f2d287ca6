/*
 * Pushes two integers and a value onto a stack capped at 100 slots, handing off to ac once it is
 * full.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace dbo200c
{
	internal partial class kZw
	{
		private static void bJ(kZw.rHX stack, int first, int second, kZw.rHa value)
		{
			kZw.rHl entry = new kZw.rHl();
			stack.p++;
			// At 100 or more, nothing is written to X, even though p has already been incremented.
			bool flag = stack.p >= 100;
			if (flag)
			{
				kZw.ac(stack, value);
			}
			else
			{
				stack.X[stack.p] = entry;
				entry.G = first;
				entry.J = second;
				entry.h = value;
			}
		}
	}
}
