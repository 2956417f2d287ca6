/*
 * Change-tracking source addressed by catalog, schema and table: minimum, current and column
 * version lookups, version checks and invalidation, a change reader for a cursor, capability flags
 * and Reset.
 */
namespace QueryEngine {
	internal interface IChangeSource {
		void OnAcknowledged(object state, object token);
		string GetMinVersion(string catalog, string schema, string table);
		string GetCurrentVersion(string catalog, string schema, string table);
		string GetVersionColumn(string catalog, string schema, string table);
		QueryEngine.DataReader GetChanges(QueryEngine.IResultCursor cursor, QueryEngine.ExecutionContext context);
		/// <summary>
		/// CheckVersion returns an int rather than a bool, so it can report more than two outcomes.
		/// </summary>
		int CheckVersion(string catalog, string schema, string table, object version);
		void Invalidate(string catalog, string schema, string table, object version);
		bool SupportsTruncate();
		bool SupportsBulkCopy();
		bool RequiresKeyColumns();
		void Reset();
	}

}
