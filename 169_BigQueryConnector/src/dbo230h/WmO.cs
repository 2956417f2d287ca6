/*
 * Stores a value, position and node in the next slot of the state's lnt array, or calls FN once
 * the counter reaches 100.
 */
namespace dbo230h
{
	internal partial class WmO
	{
		private static void rd(WmO.xts state, int value, int position, WmO.xtu node)
		{
			WmO.xtW entry = new WmO.xtW();
			// r advances even when the array is full.
			state.r += 1;
			bool hasRoom = state.r < 100;
			if (!hasRoom)
			{
				FN(state, node);
			}
			else
			{
				state.lnt[state.r] = entry;
				entry.V = value;
				entry.p = position;
				entry.lnr = node;
			}
			return;
		}
	}
}
