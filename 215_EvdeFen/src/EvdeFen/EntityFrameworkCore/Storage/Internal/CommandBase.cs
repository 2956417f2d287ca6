/*
 * Base for commands that rewrite EF Core's SQL text into a dialect before running it.
 * BuildNativeQuery parses CommandText with SqlParser and, when a statement results, rebuilds it
 * with a SqlBuilder for the dialect that the subclass reads from the connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.EntityFrameworkCore.Storage;
using EvdeFen.Sql;

namespace EvdeFen.EntityFrameworkCore.Storage.Internal
{
    public abstract class CommandBase : RelationalCommand
    {
        private CommandBase _command;

        /// <summary>
        /// Subclasses return the dialect name used to pick the SqlBuilder.
        /// </summary>
        protected abstract string GetDialect(System.Data.Common.DbConnection connection);

        public CommandBase(RelationalCommandBuilderDependencies dependencies, string commandText, IReadOnlyList<IRelationalParameter> parameters) : base(dependencies, commandText, parameters)
        {
        }

        /// <summary>
        /// Text that yields no parsed statement is sent unchanged. The dialect is read from the given
        /// connection on each call.
        /// </summary>
        protected string BuildNativeQuery(System.Data.Common.DbConnection connection)
        {
            String sql = CommandText;
            // CommandText is parsed again on every call; no result is cached.
            SqlStatement stmt = SqlParser.Parse(CommandText).GetStatement();
            if (stmt != null) {
                SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(GetDialect(connection));
                sqlBuilder.SetStatement(stmt);
                sql = sqlBuilder.Build();
            }
            return sql;
        }
    }
}
