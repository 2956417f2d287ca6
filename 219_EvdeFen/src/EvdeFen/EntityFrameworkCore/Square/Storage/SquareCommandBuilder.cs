/*
 * Builds commands as SquareRelationalCommand instead of the base relational command, using the
 * text and parameters gathered by the base builder.
 */
using Microsoft.EntityFrameworkCore.Storage;
using System.Collections.Generic;

namespace EvdeFen.EntityFrameworkCore.Square.Storage
{
    public class SquareCommandBuilder : RelationalCommandBuilder
    {
        public SquareCommandBuilder(RelationalCommandBuilderDependencies dependencies)
            : base(dependencies)
        {
        }

        /// <summary>
        /// ToString returns the SQL text appended so far, and Parameters holds the parameters added
        /// alongside it.
        /// </summary>
        public override IRelationalCommand Build()
            => CreateCommand(Dependencies, ToString(), Parameters);

        private static IRelationalCommand CreateCommand(
            RelationalCommandBuilderDependencies dependencies,
            string commandText,
            IReadOnlyList<IRelationalParameter> parameters)
        {
            return new Internal.SquareRelationalCommand(dependencies, commandText, parameters);
        }
    }
}
