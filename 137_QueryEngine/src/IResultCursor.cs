/*
 * Cursor state holder with schema, name, position, end flag, table request, rows context and a
 * flag; every part except schema and name has a setter, and Reset is offered.
 */
namespace QueryEngine {
	using System.Net.Sockets;

	internal interface IResultCursor {
		QueryEngine.IResultSource GetSchema();
		string GetName();
		int GetPosition();
		void SetPosition(int position);
		bool IsAtEnd();
		void SetAtEnd(bool atEnd);
		QueryEngine.DbRequest GetTable();
		void SetTable(QueryEngine.DbRequest request);
		QueryEngine.ExecutionContext GetRows();
		void SetRows(QueryEngine.ExecutionContext context);
		void Reset();
		void SetFlagged(bool flagged);
		bool IsFlagged();
	}

}
