/*
 * Makes the relational command builder produce the provider's command type. Build wraps the SQL
 * text gathered so far, together with the collected parameters, in an
 * ExcelServicesRelationalCommand.
 */
using System.Collections.Generic;
using EvdeFen.EntityFrameworkCore.ExcelServices.Storage.Internal;
using JetBrains.Annotations;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.ExcelServices.Storage
{
    public class ExcelServicesCommandBuilder : RelationalCommandBuilder
    {
        public ExcelServicesCommandBuilder([NotNull] RelationalCommandBuilderDependencies dependencies) : base(dependencies)
        {
        }

        /// <summary>
        /// ToString returns the accumulated command text, so the built command reflects everything
        /// appended before this call.
        /// </summary>
        public override IRelationalCommand Build()
            => CreateCommand(Dependencies, ToString(), Parameters);
        
        private static ExcelServicesRelationalCommand CreateCommand(
            RelationalCommandBuilderDependencies dependencies,
            string commandText,
            IReadOnlyList<IRelationalParameter> parameters)
            => new ExcelServicesRelationalCommand(dependencies, commandText, parameters);
    }
}
