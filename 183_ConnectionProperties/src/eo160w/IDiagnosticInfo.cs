/*
 * Setter-only contract that gathers diagnostic data: an error code, a message, ids, a subtype and
 * indexed type strings, single and multi-value keyed entries, table columns and parameters with an
 * append flag, and SQL text keyed by statement id.
 */
namespace eo160w
{
	internal interface IDiagnosticInfo
	{
		void SetErrorCode(string errorCode);

		void SetMessage(string message);

		void AddColumn(string tableName, string columnName, string type, bool append);

		void SetSubType(string subType);

		void SetType(int index, string type);

		void SetValues(string key, string[] values);

		void SetStatementId(string statementId);

		void SetId(string id);

		void SetColumnName(string columnName);

		void SetValue(string key, string value);

		void AddParameter(string tableName, string columnName, string type, bool append);

		void AddStatement(string statementId, string sqlStatement);
	}
}
