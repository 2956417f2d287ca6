/*
 * Stores two integers and an item as a new entry in the state's array, or passes the item to rL
 * once the counter reaches 100.
 */
using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
namespace rfo150J
{
	internal partial class qSP
	{
		private static void gW(qSP.oD state, int first, int second, qSP.fn item)
		{
			qSP.ox entry = new qSP.ox();
			// The counter is raised before the check, so it still grows when the array is full.
			state.l++;
			bool hasRoom = state.l < 100;
			if (hasRoom)
			{
				state.c[state.l] = entry;
				entry.I = first;
				entry.r = second;
				entry.U = item;
			}
			else
			{
				qSP.rL(state, item);
			}
		}
	}
}
