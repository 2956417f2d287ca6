using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using EvdeFen.EntityFrameworkCore.API.Infrastructure.Internal;
using System.Runtime.CompilerServices;

namespace EvdeFen.EntityFrameworkCore.API
{
    /// <summary>
    /// Encapsulates the options that are available via the optionsAction callback supplied through
    /// <see cref="APIServiceCollectionExtensions.AddAPI{TContext}(Microsoft.Extensions.DependencyInjection.IServiceCollection,string,System.Action{APIDbContextOptionsBuilder},System.Action{DbContextOptionsBuilder})" />.
    /// </summary>
    public class APIOptions : IAPIOptions
    {
        /// <summary>
        ///     Whether or not enhanced SQL support is enabled.
        /// </summary>
        public bool SupportEnhancedSql { get; private set; }
        

        /// <summary>
        ///     Initializes these options from the given context options.
        /// </summary>
        public void Initialize([NotNull] IDbContextOptions options)
        {
            
            // With no extension, or with enhanced SQL never set, the default is true.
            var extension = options.FindExtension<APIOptionsExtension>()
                            ?? new APIOptionsExtension();

            // This singleton keeps the value read here; Validate compares later contexts against
            // it.
            SupportEnhancedSql = extension.SupportEnhancedSql ?? true;

        }

        /// <summary>
        ///     Throws an exception if <see cref="Initialize(IDbContextOptions)" /> has been called
        ///     and the data stored in the extension does not match what is on this object.
        /// </summary>
        public void Validate([NotNull] IDbContextOptions options)
        {
            var extension = options.FindExtension<APIOptionsExtension>()
                            ?? new APIOptionsExtension();

            // Uses the same null-means-true rule as Initialize, so leaving it unset matches
            // setting it to true.
            if (SupportEnhancedSql != (extension.SupportEnhancedSql ?? true))
            {
                throw new System.InvalidOperationException("Singleton APIOptions has been modified");
            }


        }
    }
}
