/*
 * Builds Dynamics365 commands. The text and parameters accumulated by the standard relational
 * builder are packaged on Build into a Dynamics365RelationalCommand, which carries the provider's
 * execution logic.
 */
using EvdeFen.EntityFrameworkCore.Dynamics365.Storage.Internal;

using System.Collections.Generic;


namespace EvdeFen.EntityFrameworkCore.Dynamics365.Storage
{
    /// <inheritdoc />
    public class Dynamics365CommandBuilder : Microsoft.EntityFrameworkCore.Storage.RelationalCommandBuilder
    {
        public Dynamics365CommandBuilder(Microsoft.EntityFrameworkCore.Storage.RelationalCommandBuilderDependencies dependencies) : base(dependencies)
        {

        }

        /// <inheritdoc />
        public override Microsoft.EntityFrameworkCore.Storage.IRelationalCommand Build()
            => CreateCommand(Dependencies, ToString(), Parameters);

        /// <summary>
        /// Each Build call produces a new command from the builder's current text and parameter
        /// list.
        /// </summary>
        private static Microsoft.EntityFrameworkCore.Storage.IRelationalCommand CreateCommand(Microsoft.EntityFrameworkCore.Storage.RelationalCommandBuilderDependencies dependencies,
            string commandText, IReadOnlyList<Microsoft.EntityFrameworkCore.Storage.IRelationalParameter> parameters)
            => new Dynamics365RelationalCommand(dependencies, commandText, parameters);
    }
}
