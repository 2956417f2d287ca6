/*
 * Tracks nested names and indexes by push and pop, and records mapped columns with a type code.
 */
namespace QueryEngine {
	internal interface IWriteCallback {
		void PushName(string name);
		void PushIndex(int index);
		void PopIndex(int index);
		void PopName(string name);
		void AddMappedColumn(string path, string column, int type);
	}

}
