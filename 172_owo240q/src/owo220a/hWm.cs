/*
 * Stores a start, end and value entry in the next slot of the state, or passes the value to lT
 * once the count reaches 100.
 */
namespace owo220a
{
	internal partial class hWm
	{
		private static void ng(hWm.qx state, int start, int end, hWm.qj value)
		{
			hWm.qT entry = new hWm.qT();
			// The counter rises before the check, so it also grows when the value goes to lT.
			state.s++;
			bool isFull = state.s >= 100;
			if (isFull)
			{
				hWm.lT(state, value);
			}
			else
			{
				state.O[state.s] = entry;
				entry.W = start;
				entry.y = end;
				entry.L = value;
			}
		}
	}
}
