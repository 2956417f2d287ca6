/*
 * Records two integers and a context as a new entry in the state's bounded array.
 */
namespace rjo150g
{
	internal partial class XDa
	{
		private static void LJ(XDa.IX state, int first, int second, XDa.Il context)
		{
			XDa.IS entry = new XDa.IS();
			// V rises before the check, so index 99 is the last slot filled; at 100, cx runs
			// instead.
			state.V++;
			bool hasRoom = state.V < 100;
			if (!hasRoom)
			{
				cx(state, context);
			}
			else
			{
				state.J[state.V] = entry;
				entry.S = first;
				entry.J = second;
				entry.o = context;
			}
		}
	}
}
