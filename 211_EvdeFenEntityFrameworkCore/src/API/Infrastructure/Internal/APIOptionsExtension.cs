/*
 * Holds this provider's context options: the relational connection settings from the base class
 * plus a nullable enhanced SQL flag, where null means unset and is read as true. Instances are
 * treated as immutable, so WithSupportEnhancedSql and the inherited With methods clone through the
 * copy constructor and change only the copy. The nested info type folds the flag into the service
 * provider hash. ApplyServices registers the provider's services when the options are used.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.API.Infrastructure.Internal
{
    public class APIOptionsExtension : RelationalOptionsExtension
    {
        /// <summary>
        /// Stays null until UseEnhancedSql is called; every reader here substitutes true for null.
        /// </summary>
        private bool? _supportEnhancedSql;

        public bool? SupportEnhancedSql => _supportEnhancedSql;
        public APIOptionsExtension()
        {
        }

        /// <summary>
        /// Copies the base relational settings and the flag but not the cached info, so each clone
        /// builds its own.
        /// </summary>
        protected APIOptionsExtension(APIOptionsExtension copyFrom)
            : base(copyFrom)
        {
            _supportEnhancedSql = copyFrom._supportEnhancedSql;
        }

        protected override RelationalOptionsExtension Clone() => new APIOptionsExtension(this);

        public APIOptionsExtension WithSupportEnhancedSql(bool enhancedSql)
        {
            // Cloning leaves the instance already held by the options untouched, so options built
            // earlier keep their value.
            var clone = (APIOptionsExtension)Clone();
            clone._supportEnhancedSql = enhancedSql;
            return clone;
        }

        private DbContextOptionsExtensionInfo _info;
        /// <summary>
        /// Built lazily once per instance and captures the flag at that moment, which stays correct
        /// because the flag only changes on fresh clones.
        /// </summary>
        public override DbContextOptionsExtensionInfo Info
            => _info ?? (_info = new APIOptionsExtension.ExtensionInfo(this, SupportEnhancedSql));

        public override void ApplyServices(IServiceCollection services)
        {
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }
            services.AddEntityFrameworkAPI();
        }
        /// <summary>
        /// Reports a minimum batch size of 1, whatever else is configured.
        /// </summary>
        public override int? MinBatchSize => 1;

        private sealed class ExtensionInfo : RelationalExtensionInfo
        {
            private readonly bool? _supportEnhancedSql;
            private int? _hashCode;
            private string _logFragment;

            public ExtensionInfo(IDbContextOptionsExtension extension, bool? supportEnhancedSql)
                : base(extension)
            {
                _supportEnhancedSql = supportEnhancedSql;
            }

            public override bool IsDatabaseProvider => true;

            /// <summary>
            /// Folds enhanced SQL into the hash, so contexts that differ in it get separate
            /// internal service providers. Example: null counts as true and adds true.GetHashCode().
            /// </summary>
            public override int GetServiceProviderHashCode()
            {
                // Computed on first request and cached, since the captured values never change
                // after construction.
                if (_hashCode == null)
                {
                    _hashCode = (base.GetServiceProviderHashCode() * 397)
                        ^ (_supportEnhancedSql ?? true).GetHashCode();
                }

                return _hashCode.Value;
            }

            public override void PopulateDebugInfo(IDictionary<string, string> debugInfo)
            {
            }
        }

    }
}
