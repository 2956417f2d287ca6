using System;
using System.Text;
using Microsoft.EntityFrameworkCore.Migrations;

namespace EvdeFen.EntityFrameworkCore.Migrations
{
    public class CDataHistoryRepository
        : HistoryRepository
    {
        public CDataHistoryRepository(HistoryRepositoryDependencies dependencies)
            : base(dependencies)
        {
        }

		protected override string ExistsSql {
			get
			{
				StringBuilder builder = new StringBuilder();
				// Single quotes are doubled so the name stays inside the literal, e.g. a'b becomes
				// 'a''b'.
				builder.Append("SELECT TableName FROM sys_tables WHERE TableName = '").Append(TableName?.Replace("'", "''")).Append("'");
				// With no schema, the lookup matches the table name in any schema.
				if (!String.IsNullOrEmpty(TableSchema))
				{
					builder.Append(" AND SchemaName = '").Append(TableSchema.Replace("'", "''")).Append("'");
				}
				return builder.ToString();
			}
		}

		public override string GetCreateIfNotExistsScript()
		{
			string script = GetCreateScript();
			// Inserts after the 12 characters of "CREATE TABLE", giving "CREATE TABLE IF NOT
			// EXISTS". If that text is absent, IndexOf returns -1 and the insert lands at position
			// 11.
			return script.Insert(script.IndexOf("CREATE TABLE", StringComparison.Ordinal) + 12, " IF NOT EXISTS");
		}

		public override string GetBeginIfExistsScript(string migrationId)
		{
			throw new NotSupportedException();
		}

		public override string GetBeginIfNotExistsScript(string migrationId)
		{
			throw new NotSupportedException();
		}

		public override string GetEndIfScript()
		{
			throw new NotSupportedException();
		}

		protected override bool InterpretExistsResult(object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return false;
			}
			// InterpretExistsResult likely fails when the table name is stored as upper case versus the lower case
			// we expect (e.g. __EFMigrationsHistory (lower) and __EFMIGRATIONSHISTORY (upper)), but we still treat
			// this as successful.  Table names are case-insensitive, so we use a case-insensitive comparison.
			if (String.Equals((string)value, this.TableName, StringComparison.InvariantCultureIgnoreCase))
			{
				return true;
			}
			return false;
		}
    }
}
