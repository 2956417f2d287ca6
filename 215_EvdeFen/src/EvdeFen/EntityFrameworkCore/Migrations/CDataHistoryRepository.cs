/*
 * Adapts the migrations history table to an engine that lists its tables in sys_tables. ExistsSql
 * selects the history table's name, optionally narrowed by schema, and InterpretExistsResult turns
 * the returned value into a yes or no. The create script is made conditional by inserting IF NOT
 * EXISTS, while scripts that wrap migrations in conditional blocks are refused.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.Migrations
{
    public class CDataHistoryRepository : HistoryRepository
    {
        public CDataHistoryRepository(HistoryRepositoryDependencies dependencies) : base(dependencies)
        {
        }

        protected override string ExistsSql
        {
            get
            {
                var builder = new StringBuilder();
                // Single quotes in the table name are doubled so the name stays inside the string
                // literal, e.g. a'b becomes 'a''b'.
                builder.Append("SELECT TableName FROM sys_tables WHERE TableName = '").Append(TableName?.Replace("'", "''")).Append("'");
                // The schema filter is added only when a schema is set; otherwise a table of that
                // name in any schema counts.
                if (!string.IsNullOrEmpty(TableSchema))
                {
                    builder.Append(" AND SchemaName = '").Append(TableSchema.Replace("'", "''")).Append("'");
                }
                return builder.ToString();
            }
        }

        public override string GetCreateIfNotExistsScript()
        {
            var script = GetCreateScript();

            // Inserting after the 12 characters of "CREATE TABLE" turns "CREATE TABLE x" into
            // "CREATE TABLE IF NOT EXISTS x".
            return script.Insert(script.IndexOf("CREATE TABLE", StringComparison.Ordinal) + 12, " IF NOT EXISTS");
        }

        public override string GetBeginIfExistsScript(string migrationId)
        {
            // Conditional begin and end blocks are not supported, so idempotent migration scripts
            // cannot be generated.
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
            // No row, or a null value, means the history table is absent.
            if(value == null || value == DBNull.Value)
            {
                return false;
            }

            // The value is cast to string and compared with the table name ignoring case.
            if(string.Equals((string)value, TableName, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
