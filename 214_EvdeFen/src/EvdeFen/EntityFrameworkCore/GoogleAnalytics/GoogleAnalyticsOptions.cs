/*
 * Resolves the enhanced-SQL flag once from the context options and keeps it for the lifetime of
 * this singleton. Initialize reads the GoogleAnalyticsOptionsExtension, or a blank one when none
 * is registered, and stores its flag. Validate later rereads the options and throws if they now
 * resolve to a different value. Validate relies on Initialize having run first: without it the
 * field stays false, so an unset flag, which resolves to true, would throw.
 */
using System;
using Annotations;
using EvdeFen.EntityFrameworkCore.GoogleAnalytics.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace EvdeFen.EntityFrameworkCore.GoogleAnalytics
{
    /// <summary>
    /// GoogleAnalytics provider options.
    /// </summary>
    public class GoogleAnalyticsOptions : IGoogleAnalyticsOptions, ISingletonOptions
    {
        private bool _supportEnhancedSql;

        /// <summary>
        /// See <see cref="IGoogleAnalyticsOptions.SupportEnhancedSql" />.
        /// </summary>
        public  bool SupportEnhancedSql
        {
            get
            {
                return _supportEnhancedSql;
            }
            private set
            {
                _supportEnhancedSql = value;
            }
        }

        /// <summary>
        /// See <see cref="IGoogleAnalyticsOptions.Initialize" />.
        /// </summary>
        /// <param name="options"> The options extension. </param>
        public void Initialize(IDbContextOptions options)
        {
            var extension = options.FindExtension<GoogleAnalyticsOptionsExtension>()
                            ??
                            new GoogleAnalyticsOptionsExtension();

            // A null flag means UseEnhancedSql was never called, so it defaults to true.
            _supportEnhancedSql = extension.SupportEnhancedSql ?? true;
        }

        /// <summary>
        /// See <see cref="IGoogleAnalyticsOptions.Validate" />.
        /// </summary>
        /// <param name="options"> The options extension. </param>
        public void Validate(IDbContextOptions options)
        {
            var extension = options.FindExtension<GoogleAnalyticsOptionsExtension>()
                            ??
                            new GoogleAnalyticsOptionsExtension();

            // This must apply the same null-to-true rule as Initialize, or options that never set
            // the flag would always fail validation.
            if (_supportEnhancedSql != (extension.SupportEnhancedSql ?? true))
            {
                throw new InvalidOperationException("Singleton GoogleAnalyticsOptions has been modified");
            }
        }
    }
}
