/*
 * Holds the XML provider's context options: the relational connection settings from the base class
 * plus an optional enhanced-SQL flag. Each With method returns a modified clone, so builders
 * replace the registered instance rather than change it. EF Core reads Info to identify the
 * provider and to decide, through the service-provider hash, which contexts can share internal
 * services. It calls ApplyServices to register the provider's services.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace EvdeFen.EntityFrameworkCore.XML.Infrastructure.Internal
{
    public class XMLOptionsExtension : RelationalOptionsExtension
    {
        /// <summary>
        /// Null until WithSupportEnhancedSql is called; readers elsewhere treat null as true.
        /// </summary>
        private bool? supportEnhancedSql;
        private long? hashCode;
        private DbContextOptionsExtensionInfo _info;
        public bool? SupportEnhancedSql => supportEnhancedSql;

        public XMLOptionsExtension()
        {

        }

        /// <summary>
        /// The base constructor copies the relational settings and only the flag is copied here.
        /// The cached Info is not copied, so each clone builds its own.
        /// </summary>
        protected XMLOptionsExtension(XMLOptionsExtension copyFrom)
            : base(copyFrom)
        {
            this.supportEnhancedSql = copyFrom.supportEnhancedSql;
        }

        protected override RelationalOptionsExtension Clone() => new XMLOptionsExtension(this);

        public XMLOptionsExtension WithSupportEnhancedSql(bool enhancedSql)
        {
            var clone = (XMLOptionsExtension)Clone();
            clone.supportEnhancedSql = enhancedSql;
            return clone;
        }

        /// <summary>
        /// Built on first access, using the flag's value at that moment; clones start without a
        /// cached Info.
        /// </summary>
        public override DbContextOptionsExtensionInfo Info => _info ?? (_info = new ExtensionInfo(this, supportEnhancedSql));

        public override void ApplyServices(IServiceCollection services)
        {
            if (services == null)
                throw new ArgumentNullException(nameof(services));

            services.AddEntityFrameworkXML();
        }

        public override int? MinBatchSize => 1;


        private sealed class ExtensionInfo : RelationalExtensionInfo
        {
            private int? _hashCode;
            private string _logFragment;
            private bool? _supportEnhancedSql;

            public ExtensionInfo(
                IDbContextOptionsExtension extension,
                bool? supportEnhancedSql)
                : base(extension)
            {
                _supportEnhancedSql = supportEnhancedSql;
            }

            public override bool IsDatabaseProvider => true;

            /// <summary>
            /// The flag is part of the hash, so contexts with different enhanced-SQL settings get
            /// separate internal service providers. Multiplying by 397 spreads the base hash before
            /// the XOR. A null flag counts as true.
            /// </summary>
            public override int GetServiceProviderHashCode()
            {
                // Computed once per ExtensionInfo instance and reused on later calls.
                if (_hashCode is null)
                {
                    var hashCode = base.GetServiceProviderHashCode() * 397;
                    hashCode ^= (_supportEnhancedSql ?? true).GetHashCode();
                    _hashCode = hashCode;
                }

                return (int)_hashCode;
            }

            public override void PopulateDebugInfo(IDictionary<string, string> debugInfo)
            {
            }
        }
        
    }
}
