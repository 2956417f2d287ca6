/*
 * Stores two integers and a kind as a new entry at the state's next table index.
 */
using System.Data.Common;

namespace jwo220B {
	internal partial class KNU {
		private static void Xz(KNU.lS state, int first, int second, KNU.ly kind)
		{
			KNU.lh entry = new KNU.lh();
			state.o++;
			// Once the advanced index reaches 100, nothing is stored and IS is called instead.
			bool flag = state.o >= 100;
			if (flag)
			{
				KNU.IS(state, kind);
			}
			else
			{
				state.W[state.o] = entry;
				entry.f = first;
				entry.U = second;
				entry.G = kind;
			}
		}
	}
}
