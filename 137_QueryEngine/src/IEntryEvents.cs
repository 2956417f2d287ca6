/*
 * Declares the same five callbacks as IArchiveEvents in another order but does not derive from it,
 * so one type cannot stand in for the other.
 */
namespace QueryEngine {
	internal interface IEntryEvents {
		void OnFlags(int index, bool[] flags);
		void OnReset(int index);
		void OnEntry(string name, int index, int count, string description, bool[] skip);
		void OnNames(string[] names, bool[] selected);
		void OnBlock(byte[] data, string name, long length, int index);
	}
}
