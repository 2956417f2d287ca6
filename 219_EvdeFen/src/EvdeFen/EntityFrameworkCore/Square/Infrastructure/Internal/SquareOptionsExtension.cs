/*
 * Holds the Square provider's EF Core options, namely the connection settings from the relational
 * base and a nullable enhanced-SQL flag. Changes never touch an instance in place.
 * WithSupportEnhancedSql copies the instance through the protected copy constructor and sets the
 * flag on the copy. Info builds a nested ExtensionInfo that captures the flag, and its
 * service-provider hash changes whenever the flag changes. ApplyServices registers the provider's
 * services through AddEntityFrameworkSquare.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace EvdeFen.EntityFrameworkCore.Square.Infrastructure.Internal
{
    public class SquareOptionsExtension : RelationalOptionsExtension
    {
        /// <summary>
        /// Null means the flag was never set. Readers such as SquareOptions treat null as true.
        /// </summary>
        private bool? supportEnhancedSql;
        private long? hashCode;
        /// <summary>
        /// Cached per instance. The copy constructor does not carry it over, so each clone builds
        /// its own info with its own flag.
        /// </summary>
        private DbContextOptionsExtensionInfo _info;

        public bool? SupportEnhancedSql => supportEnhancedSql;

        public SquareOptionsExtension()
        {
        }

        protected SquareOptionsExtension(SquareOptionsExtension copyFrom) : base(copyFrom)
        {
            supportEnhancedSql = copyFrom.supportEnhancedSql;
        }

        protected override RelationalOptionsExtension Clone()
            => new SquareOptionsExtension(this);

        public SquareOptionsExtension WithSupportEnhancedSql(bool enhancedSql)
        {
            // Cloning first keeps the extension already stored in the options unchanged, which EF
            // Core options extensions rely on.
            var clone = (SquareOptionsExtension)Clone();

            clone.supportEnhancedSql = enhancedSql;

            return clone;
        }

        /// <summary>
        /// The flag is captured when Info is first read, and the clone's flag is set before that
        /// can happen.
        /// </summary>
        public override DbContextOptionsExtensionInfo Info => _info ??= new ExtensionInfo(this, supportEnhancedSql);

        public override void ApplyServices(IServiceCollection services)
        {
            if (services == null)
                throw new ArgumentNullException(nameof(services));

            services.AddEntityFrameworkSquare();
        }

        /// <summary>
        /// Reports one as the minimum batch size to the relational pipeline.
        /// </summary>
        public override int? MinBatchSize => 1;

        private sealed class ExtensionInfo : RelationalExtensionInfo
        {
            private int? _hashCode;
            private string? _logFragment;
            private bool? _supportEnhancedSql;

            public ExtensionInfo(IDbContextOptionsExtension extension, bool? supportEnhancedSql) : base(extension)
            {
                _supportEnhancedSql = supportEnhancedSql;
            }

            /// <summary>
            /// Marks this extension as the one that supplies the database provider.
            /// </summary>
            public override bool IsDatabaseProvider => true;

            /// <summary>
            /// Any change to the flag gives a different hash, so contexts with different enhanced
            /// SQL settings get separate internal service providers. Null counts as true in the
            /// hash.
            /// </summary>
            public override int GetServiceProviderHashCode()
                => _hashCode ??= base.GetServiceProviderHashCode() * 397 ^ (_supportEnhancedSql ?? true).GetHashCode();

            /// <summary>
            /// Adds nothing, so the enhanced-SQL flag does not appear in debug info.
            /// </summary>
            public override void PopulateDebugInfo(IDictionary<string, string> debugInfo)
            {
            }
        }
    }
}
