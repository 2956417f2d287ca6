/*
 * Receives one row as a key-value list.
 */
namespace QueryEngine {
	internal interface IPageListener {
		void AddRow(QueryEngine.KeyValueList row);
	}

}
