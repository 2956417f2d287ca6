/*
 * Command builder that returns SendGridRelationalCommand objects instead of the default relational
 * command. Build takes the text accumulated so far, which is what
 * RelationalCommandBuilder.ToString returns, together with the collected parameters, and wraps
 * them in a new command. It makes a new command on every call.
 */
using System.Collections.Generic;
using EvdeFen.EntityFrameworkCore.SendGrid.Storage.Internal;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.SendGrid.Storage
{
    public class SendGridCommandBuilder : RelationalCommandBuilder
    {
        public SendGridCommandBuilder(RelationalCommandBuilderDependencies dependencies) : base(dependencies)
		{
        }

        public override IRelationalCommand Build()
        {
            return CreateCommand(Dependencies, base.ToString(), Parameters);
        }
        
        private static IRelationalCommand CreateCommand(RelationalCommandBuilderDependencies dependencies, string commandText, IReadOnlyList<IRelationalParameter> parameters)
        {
            return new SendGridRelationalCommand(dependencies, commandText, parameters);
        }
    }
}
