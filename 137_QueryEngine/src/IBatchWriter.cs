/*
 * Adds row appending, cell setting, a fullness check and Reset to IBatchInfo.
 */
namespace QueryEngine {
	internal interface IBatchWriter : QueryEngine.IBatchInfo {
		void AddRow();
		void SetCell(int column, string value);
		bool IsFull();
		void Reset();
	}

}
