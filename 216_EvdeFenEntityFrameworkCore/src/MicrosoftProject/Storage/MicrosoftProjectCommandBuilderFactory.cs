using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using cos240Q;

namespace EvdeFen.EntityFrameworkCore.MicrosoftProject.Storage;

/// <summary>
/// Microsoft Project command builder.
/// </summary>
public class MicrosoftProjectCommandBuilderFactory
    : RelationalCommandBuilderFactory, IProviderCommandBuilderFactory
{
    private IDiagnosticsLogger<DbLoggerCategory.Database.Command> _logger;
    private IRelationalTypeMappingSource _relationalTypeMapper;
    private RelationalCommandBuilderDependencies _dependencies;

    #region IProviderCommandBuilderFactory Implementation

    /// <summary>
    /// Logger for the relational command builder.
    /// </summary>
    public IDiagnosticsLogger<DbLoggerCategory.Database.Command> Logger => _logger;

    /// <summary>
    /// Type mapping source (relational).
    /// </summary>
    public IRelationalTypeMappingSource TypeMapper => _relationalTypeMapper;

    #endregion

    /// <summary>
    /// Constructor for the command builder factory. Sets up the relational type mapper used
    /// to address type differences between the relational DB and .NET.
    /// </summary>
    /// <param name="dependencies">The dependencies for the relational command builder.</param>
    public MicrosoftProjectCommandBuilderFactory(RelationalCommandBuilderDependencies dependencies)
    : base(dependencies)
    {
        _dependencies = dependencies;
        _relationalTypeMapper = dependencies.TypeMappingSource;
    }

    /// <summary>
    /// Create method to obtain a Microsoft Project specific relational command builder.
    /// </summary>
    /// <returns>The command builder.</returns>
    public override IRelationalCommandBuilder Create()
    {
        // A new builder is returned for each command, so builders never share collected text or
        // parameters.
        return new MicrosoftProjectCommandBuilder(_dependencies);
    }

    /// <summary>
    /// This field is never assigned here, so it stays null unless set elsewhere in the assembly.
    /// </summary>
    internal static char[] Delimiters;
}
