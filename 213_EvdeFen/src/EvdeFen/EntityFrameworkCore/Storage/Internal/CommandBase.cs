using System.Collections.Generic;
using System.Data.Common;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using EvdeFen.Sql;

namespace EvdeFen.EntityFrameworkCore.Storage.Internal
{
    /// <summary>
    /// Base for relational commands that rewrite the generated SQL into the connection's dialect
    /// before it runs.
    /// </summary>
    public abstract class CommandBase : RelationalCommand
    {
		// Base class abstracts GetDialect calls provider-specific static GetDialect(Connection) implementations
		protected abstract string GetDialect(DbConnection connection);

		/// <summary>
		///		The existing constructor signature.
		/// </summary>
		public CommandBase(
			RelationalCommandBuilderDependencies dependencies,
			string commandText,
			IReadOnlyList<IRelationalParameter> parameters)
			: base(dependencies, commandText, parameters)
		{
		}

		/// <summary>
		/// Provider-independent code to rewrite queries that include quoting normalized to []'s to use the dialect
		/// </summary>
		protected string BuildNativeQuery(DbConnection connection)
		{
			string sql = CommandText;
			// When parsing yields no statement, the command text is returned unchanged.
			SqlStatement statement = SqlParser.Parse(CommandText).GetStatement();
			if (statement != null)
			{
				// Determine the provider dialect from the connection
				SqlBuilder builder = SqlBuilder.CreateBuilder(GetDialect(connection));
				builder.SetStatement(statement);
				sql = builder.Build();
			}
			return sql;
		}
	}
}
