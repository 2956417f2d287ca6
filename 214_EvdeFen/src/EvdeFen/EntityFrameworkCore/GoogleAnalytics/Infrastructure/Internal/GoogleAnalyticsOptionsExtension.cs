using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.CData.GoogleAnalytics;

using EvdeFen.EntityFrameworkCore.GoogleAnalytics;
using EvdeFen.EntityFrameworkCore.GoogleAnalytics.Storage;
using EvdeFen.EntityFrameworkCore.GoogleAnalytics.Storage.Internal;
using EvdeFen.EntityFrameworkCore.GoogleAnalytics.Update.Internal;
using EvdeFen.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.Metadata.Conventions;
using EvdeFen.EntityFrameworkCore.Migrations;
using EvdeFen.EntityFrameworkCore.Query.Internal;
using EvdeFen.EntityFrameworkCore.Query.Sql;
using EvdeFen.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using EvdeFen.EntityFrameworkCore.Update.Internal;
using EvdeFen.EntityFrameworkCore.ValueGeneration;
using Annotations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.GoogleAnalytics.Infrastructure.Internal
{
    /// <summary>
    /// GoogleAnalytics specific extension methods for <see cref="DbContextOptions" />.
    /// </summary>
    public class GoogleAnalyticsOptionsExtension : RelationalOptionsExtension
    {
        /// <summary>
        /// Null means the user never set the option. GoogleAnalyticsOptions then treats it as true.
        /// </summary>
        private bool? _supportEnhancedSql;

        /// <summary>
        /// Null until the info object computes it; not assigned anywhere in this class.
        /// </summary>
        private long? _hashCode;
        /// <summary>
        /// Created lazily once per instance. Every With... method returns a clone, so the cached
        /// info never goes stale.
        /// </summary>
        private DbContextOptionsExtensionInfo _info;

        /// <summary>
        /// Indicates whether the GoogleAnalytics provider supports the enhancedsql option.
        /// </summary>
        public bool? SupportEnhancedSql => _supportEnhancedSql;

        /// <summary>
        /// Initializes a new instance of the <see cref="GoogleAnalyticsOptionsExtension"/> class.
        /// </summary>
        public GoogleAnalyticsOptionsExtension()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GoogleAnalyticsOptionsExtension"/> class.
        /// </summary>
        /// <param name="copyFrom"> The instance to copy from.</param>
        protected GoogleAnalyticsOptionsExtension(GoogleAnalyticsOptionsExtension copyFrom)
            : base(copyFrom)
        {
            // The base copy constructor copies the relational settings; only the provider field
            // needs copying here.
            _supportEnhancedSql = copyFrom._supportEnhancedSql;
        }

        /// <summary>
        /// See <see cref="RelationalOptionsExtension.Clone" />.
        /// </summary>
        protected override RelationalOptionsExtension Clone() => new GoogleAnalyticsOptionsExtension(this);

        /// <summary>
        /// See <see cref="GoogleAnalyticsDbContextOptionsBuilder.UseEnhancedSql" />.
        /// </summary>
        /// <param name="enhancedSql">
        /// Corresponds to <see cref="SupportEnhancedSql" />.
        /// </param>
        /// <returns>
        /// A new instance with the new option applied.  The instance on which this extension method was called is unchanged.
        /// </returns>
        public GoogleAnalyticsOptionsExtension WithSupportEnhancedSql(bool enhancedSql)
        {
            // Option extensions are immutable, so the change is applied to a clone and the
            // original stays as it was.
            var clone = (GoogleAnalyticsOptionsExtension)Clone();

            clone._supportEnhancedSql = enhancedSql;

            return clone;
        }

        /// <summary>
        /// <para>
        /// Information for log.
        /// </para>
        /// </summary>
        public override DbContextOptionsExtensionInfo Info => _info ??= new ExtensionInfo(this, _supportEnhancedSql);

        /// <summary>
        /// <para>
        /// Adds the services required to make the selected options work.  This is used when there
        /// is no external <see cref="IServiceProvider"/> and EF is maintaining its own service
        /// provider internally.  This allows database providers (and other extensions) to register their
        /// required services when EF is managing its own service provider.
        /// </para>
        /// <para>
        /// This method is also called when an external <see cref="IServiceProvider"/> is being used.  This
        /// ensures that additional services will be registered if they are not registered in the
        /// external service provider.
        /// </para>
        /// </summary>
        /// <param name="services"> The collection to add services to.</param>
        public override void ApplyServices(IServiceCollection services)
        {
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            // Every registration it makes uses TryAdd, so calling it again for an external
            // provider adds only what is missing.
            services.AddEntityFrameworkGoogleAnalytics();
        }

        /// <summary>
        /// The minimum batch size.
        /// </summary>
        public override int? MinBatchSize
            => 1;

        /// <summary>
        /// Decides whether two option sets can share an internal service provider, and marks this
        /// extension as the database provider.
        /// </summary>
        private sealed class ExtensionInfo : RelationalExtensionInfo
        {
            private int? _hashCode;
            private string _logFragment;
            private readonly bool? _supportEnhancedSql;

            public ExtensionInfo(
                IDbContextOptionsExtension extension,
                bool? supportEnhancedSql)
                : base(extension)
            {
                _supportEnhancedSql = supportEnhancedSql;
            }

            public override bool IsDatabaseProvider => true;

            public override int GetServiceProviderHashCode()
            {
                // Computed on first use and cached, because the options behind it cannot change.
                if (_hashCode == null)
                {
                    // 397 is used as a multiplier to mix the hashes. The enhanced-SQL setting is
                    // part of the hash, so contexts with different values get separate service
                    // providers.
                    _hashCode = (base.GetServiceProviderHashCode() * 397) ^ (_supportEnhancedSql ?? true).GetHashCode();
                }

                return _hashCode.Value;
            }

            public override void PopulateDebugInfo(IDictionary<string, string> debugInfo)
            {
            }
        }
    }
}
