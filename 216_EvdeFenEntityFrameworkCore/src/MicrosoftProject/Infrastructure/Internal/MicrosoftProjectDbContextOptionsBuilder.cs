using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.MicrosoftProject.Infrastructure.Internal;

/// <summary>
/// Class that gives us the ability to set custom database context options
/// or infrastructure when using Microsoft Project.
/// </summary>
public class MicrosoftProjectDbContextOptionsBuilder
    : RelationalDbContextOptionsBuilder<MicrosoftProjectDbContextOptionsBuilder, MicrosoftProjectOptionsExtension>
{
    /// <summary>
    /// Constructor for the DbContext options builder which takes 
    /// an existing DbContext options builder as a parameter.
    /// </summary>
    /// <param name="optionsBuilder">The options to copy</param>
    public MicrosoftProjectDbContextOptionsBuilder(DbContextOptionsBuilder optionsBuilder)
        : base(optionsBuilder) { }

    /// <summary>
    /// Mutator method to set the enhanced SQL support flag.
    /// </summary>
    /// <param name="enhancedSql">If set to 'true', enable enhanced SQL; 'false' disables enhanced SQL.</param>
    /// <returns>This builder instance (to chain calls).</returns>
    public virtual MicrosoftProjectDbContextOptionsBuilder UseEnhancedSql(bool enhancedSql = true)
        => WithOption(e => e.WithSupportEnhancedSql(enhancedSql));
}
