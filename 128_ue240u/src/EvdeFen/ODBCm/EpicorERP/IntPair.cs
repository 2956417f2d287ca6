/*
 * Holds two public, mutable integers that both start at zero and have no behavior.
 */
namespace EvdeFen.ODBCm.EpicorERP {
	internal sealed class IntPair {
		public int First = 0;

		public int Second = 0;
	}
}
