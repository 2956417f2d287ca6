namespace EvdeFen.EntityFrameworkCore.Dynamics365.Infrastructure.Internal
{
    using System;
    using System.Collections.Generic;

    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Storage;
    using Microsoft.Extensions.DependencyInjection;
    /// <summary>
    /// Represents the options managed by <see cref="CData.EntityFrameworkCore.Dynamics365.Dynamics365Options"/>.
    /// </summary>
    public class Dynamics365OptionsExtension : RelationalOptionsExtension
    {
        private bool? supportEnhancedSql;

        private long? hashCode;

        private DbContextOptionsExtensionInfo _info;

        /// <summary>
        /// Gets a value indicating whether Enhanced SQL Support is enabled.
        /// </summary>
        public bool? SupportEnhancedSql => this.supportEnhancedSql;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Dynamics365OptionsExtension()
        {
        }

        /// <summary>
        /// A copy constructor.
        /// </summary>
        /// <param name="copyFrom">An instance of the options the copy.</param>
        protected Dynamics365OptionsExtension(Dynamics365OptionsExtension copyFrom) : base(copyFrom)
        {
            // The base copy constructor copies the relational settings; this copies only the
            // provider's own flag, so a new field added here must be copied too.
            supportEnhancedSql = copyFrom.supportEnhancedSql;
        }

        /// <summary>
        /// Returns a copy of this options extension with the given underlying connection.
        /// </summary>
        /// <returns>A copy of the options.</returns>
        protected override RelationalOptionsExtension Clone()
            => new Dynamics365OptionsExtension(this);

        /// <summary>
        /// Sets the option, which defines whether the Enhanced SQL will be used.
        /// </summary>
        /// <param name="enhancedSql">A boolean value indicating whether Enhanced SQL should be used.</param>
        /// <returns>A copy of the options.</returns>
        public Dynamics365OptionsExtension WithSupportEnhancedSql(bool enhancedSql)
        {
            // Option extensions are treated as immutable, so the setting is applied to a copy and
            // the original stays unchanged.
            var clone = (Dynamics365OptionsExtension)Clone();
            clone.supportEnhancedSql = enhancedSql;
            return clone;
        }

        /// <summary>
        /// Gets the provider-specific extension information.
        /// </summary>
        public override DbContextOptionsExtensionInfo Info
            => _info ??= new ExtensionInfo(this, supportEnhancedSql);

        /// <summary>
        /// Adds the provider-specific services to the dependency injection container.
        /// </summary>
        /// <param name="services">The service collection.</param>
        public override void ApplyServices(IServiceCollection services)
        {
            // Any caller is rejected with an exception when the service collection is null, before
            // registration starts.
            if (services == null)
                throw new ArgumentNullException(nameof(services));

            services.AddEntityFrameworkDynamics365();
        }

        /// <summary>
        /// Gets the <see cref="RelationalOptionsExtension.MinBatchSize" /> value default to 1.
        /// </summary>
        public override int? MinBatchSize => 1;

        private sealed class ExtensionInfo : RelationalExtensionInfo
        {
            private int? _hashCode;

            private string _logFragment;

            private bool? _supportEnhancedSql;

            public ExtensionInfo(IDbContextOptionsExtension extension, bool? supportEnhancedSql) : base(extension)
            {
                _supportEnhancedSql = supportEnhancedSql;
            }

            /// <summary>
            /// Marks this extension as the database provider, so the context recognises it as the
            /// configured store.
            /// </summary>
            public override bool IsDatabaseProvider => true;

            public override int GetServiceProviderHashCode()
            {
                // The hash is computed once and cached; the info object is never mutated, so the
                // cached value stays valid.
                if (_hashCode == null)
                {
                    // Contexts whose enhanced SQL setting differs get different hashes and
                    // therefore separate internal service providers; an unset flag counts as true.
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
