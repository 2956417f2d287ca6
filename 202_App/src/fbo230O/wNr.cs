/*
 * Records two integers and an item in a new entry in the state's array, handing off to Xa when
 * full.
 */
namespace fbo230O 
{
	internal partial class wNr 
	{
		private static void RO(wNr.qqK state, int first, int second, wNr.qqM item) 
		{
			wNr.qqj entry = new wNr.qqj();
			// The count rises before the bounds check, so it still grows when Xa takes the item.
			state.C++;
			bool hasRoom = state.C < 100;
			if (!hasRoom)
			{
				Xa(state, item);
			}
			else
			{
				state.K[state.C] = entry;
				entry.Y = first;
				entry.s = second;
				entry.S = item;
			}
		}
    }
}
