/*
 * Adds result retrieval, current-name setting, row adding and row counting to IErrorReporter.
 */
namespace QueryEngine {
	internal interface IErrorSink : QueryEngine.IErrorReporter {
		QueryEngine.ConnectionContext3 GetResults();
		void SetCurrentName(string name);
		void AddRow(QueryEngine.ConnectionContext3 row);
		int GetRowCount();
	}

}
