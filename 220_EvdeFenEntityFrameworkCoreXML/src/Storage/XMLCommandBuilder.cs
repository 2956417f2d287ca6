/*
 * Command builder that packages the SQL text and parameter list gathered by the relational base
 * into an XMLRelationalCommand rather than the default relational command. Every command built
 * this way therefore runs through the XML provider's command type.
 */
using System.Collections.Generic;
using System.Data.CData.XML;
using EvdeFen.EntityFrameworkCore.XML.Storage.Internal;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Diagnostics.Internal;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Query.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.Internal;
using Microsoft.EntityFrameworkCore.Utilities;

namespace EvdeFen.EntityFrameworkCore.XML.Storage
{
    public class XMLCommandBuilder : RelationalCommandBuilder
    {
        public XMLCommandBuilder(RelationalCommandBuilderDependencies dependencies)
            : base(dependencies)
        {
        }

        public override IRelationalCommand Build()
        {
            // ToString yields the SQL appended to this builder so far, and Parameters holds the
            // parameters added alongside it.
            return CreateCommand(Dependencies, ToString(), Parameters);
        }

        private static IRelationalCommand CreateCommand(
            RelationalCommandBuilderDependencies dependencies,
            string commandText,
            IReadOnlyList<IRelationalParameter> parameters)
        {

            return new XMLRelationalCommand(dependencies, commandText, parameters);
                
        }
    }
}
