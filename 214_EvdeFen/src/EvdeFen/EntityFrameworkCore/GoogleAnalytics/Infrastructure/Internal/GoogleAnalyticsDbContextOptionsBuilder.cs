using EvdeFen.EntityFrameworkCore.GoogleAnalytics.Scaffolding.Internal;
using Annotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.GoogleAnalytics.Infrastructure.Internal
{
    /// <summary>
    /// Provides GoogleAnalytics specific DbContextOptionsBuilder functionality.
    /// </summary>
    public class GoogleAnalyticsDbContextOptionsBuilder : RelationalDbContextOptionsBuilder<GoogleAnalyticsDbContextOptionsBuilder, GoogleAnalyticsOptionsExtension>
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="optionsBuilder"> The options builder.</param>
        public GoogleAnalyticsDbContextOptionsBuilder(DbContextOptionsBuilder optionsBuilder)
            : base(optionsBuilder){}

        /// <summary>
        /// See <see cref="GoogleAnalyticsOptionsExtension.SupportEnhancedSql" />.
        /// </summary>
        /// <param name="enhancedSql">
        /// Corresponds to <see cref="GoogleAnalyticsOptionsExtension.SupportEnhancedSql" />.
        /// </param>
        /// <returns>
        /// The same builder instance so that multiple calls can be chained.
        /// </returns>
        public virtual GoogleAnalyticsDbContextOptionsBuilder UseEnhancedSql(bool enhancedSql = true)
            => WithOption(e => e.WithSupportEnhancedSql(enhancedSql));
    }
}
