using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.MicrosoftProject.Infrastructure.Internal;

namespace EvdeFen.EntityFrameworkCore.MicrosoftProject;

/// <summary>
/// Singleton to store the options used to apply to an EF Core Context.
/// </summary>
public class MicrosoftProjectOptions : IMicrosoftProjectOptions
{
    /// <summary>
    /// Determines the flag used to enable enhanced SQL support.
    /// </summary>
    /// <remarks>If the options extension does not set this value, enhanced SQL support
    /// is enabled.</remarks>
    public bool SupportEnhancedSql { get; private set; }

    #region Extended Options Implementation

    /// <summary>
    /// Initialize the options from a given <see cref="IDbContextOptions" />.
    /// </summary>
    /// <param name="options">The options to apply.</param>
    public void Initialize(IDbContextOptions options)
    {
        // With no provider extension registered, a default one is used, which yields the default
        // flag value.
        MicrosoftProjectOptionsExtension? extension = options.FindExtension<MicrosoftProjectOptionsExtension>()
        ?? new MicrosoftProjectOptionsExtension();

        // An unset flag (null) counts as enabled, so enhanced SQL is on unless it is explicitly
        // turned off.
        this.SupportEnhancedSql = extension.SupportEnhancedSql ?? true;
    }

    /// <summary>
    /// Verify the options are current.
    /// </summary>
    /// <param name="options">The options to verify.</param>
    public void Validate(IDbContextOptions options)
    {
        MicrosoftProjectOptionsExtension? extension = options.FindExtension<MicrosoftProjectOptionsExtension>()
        ?? new MicrosoftProjectOptionsExtension();

        // The same null-means-true rule must apply here as in Initialize, or an unset flag would
        // look like a changed singleton and throw.
        if (this.SupportEnhancedSql != (extension.SupportEnhancedSql ?? true))
            throw new InvalidOperationException($"Singleton {nameof(MicrosoftProjectOptions)} has been modified");
    }

    #endregion
}
