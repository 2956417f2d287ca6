using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.EntityFrameworkCore.Storage;
using EvdeFen.Sql;

namespace EvdeFen.EntityFrameworkCore.Storage.Internal
{
    /// <summary>
    /// Base for commands whose EF Core SQL is rewritten into the driver's dialect before it runs.
    /// </summary>
    public abstract class CommandBase : RelationalCommand
    {
        private CommandBase _command;
        private static String Dialect;

        protected abstract string GetDialect(System.Data.Common.DbConnection connection);

        public CommandBase(RelationalCommandBuilderDependencies dependencies, string commandText, IReadOnlyList<IRelationalParameter> parameters) : base(dependencies, commandText, parameters)
        {
        }

        /// <summary>
        /// Text that yields no parsed statement is sent unchanged. The dialect comes from the first
        /// connection that reaches here and, being static, is then reused for every connection and
        /// subclass.
        /// </summary>
        protected string BuildNativeQuery(System.Data.Common.DbConnection connection)
        {
            String sql = CommandText;
            SqlStatement stmt = SqlParser.Parse(CommandText).GetStatement();
            if (stmt != null) {
                if (Dialect == null) {
                    Dialect = GetDialect(connection);
                }
                SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(Dialect);
                sqlBuilder.SetStatement(stmt);
                sql = sqlBuilder.Build();
            }
            return sql;
        }
    }
}
