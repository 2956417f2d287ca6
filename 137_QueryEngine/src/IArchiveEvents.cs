/*
 * Callbacks for byte blocks, name lists with selection flags, entries with skip flags, flag arrays
 * and resets by index; the bool arrays are shared with the caller.
 */
namespace QueryEngine {
	internal interface IArchiveEvents {
		void OnBlock(byte[] data, string name, long length, int index);
		void OnNames(string[] names, bool[] selected);
		void OnEntry(string name, int index, int count, string description, bool[] skip);
		void OnFlags(int index, bool[] flags);
		void OnReset(int index);
	}

}
