/*
 * Collects SQL text and parameters in the same way as the relational base builder, but Build wraps
 * them in an APIRelationalCommand. APICommandBuilderFactory creates one such builder for each
 * command.
 */
using Microsoft.EntityFrameworkCore.Storage;
using System.Collections.Generic;
using System.Data.CData.API;
using EvdeFen.EntityFrameworkCore.API.Storage.Internal;

namespace EvdeFen.EntityFrameworkCore.API.Storage
{
    public class APICommandBuilder : RelationalCommandBuilder
    {
        public APICommandBuilder(RelationalCommandBuilderDependencies dependencies) : base(dependencies)
        {
        }

        /// <summary>
        /// ToString yields the accumulated SQL text, and Parameters holds every parameter added so
        /// far.
        /// </summary>
        public override IRelationalCommand Build() => CreateCommand(Dependencies, ToString(), Parameters);


        private static APIRelationalCommand CreateCommand(RelationalCommandBuilderDependencies dependencies, string commandText, IReadOnlyList<IRelationalParameter> parameters)
            => new APIRelationalCommand(dependencies, commandText, parameters);


    }
}
