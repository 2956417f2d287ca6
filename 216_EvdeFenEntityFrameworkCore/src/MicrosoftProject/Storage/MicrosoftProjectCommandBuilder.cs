using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.MicrosoftProject.Storage.Internal;

namespace EvdeFen.EntityFrameworkCore.MicrosoftProject.Storage;

/// <summary>
/// Relational command builder which produces Microsoft Project commands.
/// </summary>
public class MicrosoftProjectCommandBuilder : RelationalCommandBuilder
{
    /// <summary>
    /// Constructor for the Microsoft Project command builder.
    /// </summary>
    /// <param name="dependencies">The dependencies for the relational command builder.</param>
    public MicrosoftProjectCommandBuilder(RelationalCommandBuilderDependencies dependencies)
        : base(dependencies)
    {
    }

    /// <summary>
    /// Builds a Microsoft Project command from the collected text and parameters.
    /// </summary>
    /// <returns>The relational command.</returns>
    public override IRelationalCommand Build()
        => CreateCommand(Dependencies, base.ToString(), Parameters);

    /// <summary>
    /// Creates a provider-specific command, so execution goes through the Microsoft Project command
    /// type rather than the default relational one.
    /// </summary>
    private static IRelationalCommand CreateCommand(
        RelationalCommandBuilderDependencies dependencies,
        string commandText,
        IReadOnlyList<IRelationalParameter> parameters)
        => new MicrosoftProjectRelationalCommand(dependencies, commandText, parameters);
}
