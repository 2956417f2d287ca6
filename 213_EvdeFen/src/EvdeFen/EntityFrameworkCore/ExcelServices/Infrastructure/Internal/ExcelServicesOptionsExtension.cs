/*
 * Carries the provider's context-level settings as an immutable options extension: the relational
 * connection settings plus an enhanced-SQL flag. Every change goes through Clone and yields a new
 * instance. EF Core reads Info to decide which contexts may share an internal service provider,
 * and calls ApplyServices to register the provider's services.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using EvdeFen.EntityFrameworkCore.ExcelServices;
using JetBrains.Annotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.ExcelServices.Infrastructure.Internal
{
    public class ExcelServicesOptionsExtension : RelationalOptionsExtension
    {
        /// <summary>
        /// Null means not set; readers of SupportEnhancedSql treat that as true.
        /// </summary>
        private bool? supportEnhancedSql;
        private long? hashCode;
        private DbContextOptionsExtensionInfo _info;
        
        public bool? SupportEnhancedSql => supportEnhancedSql;
        
        public ExcelServicesOptionsExtension()
        {
        }

        protected ExcelServicesOptionsExtension([NotNull] ExcelServicesOptionsExtension copyFrom)
            : base(copyFrom)
        {
            // Only the flag needs copying here, since the base copy constructor copies the
            // relational settings. The cached info stays null, so the copy builds its own.
            supportEnhancedSql = copyFrom.supportEnhancedSql;
        }

        /// <summary>
        /// The base class's With methods, such as WithConnectionString, also go through this
        /// override, so the enhanced-SQL flag survives them.
        /// </summary>
        protected override RelationalOptionsExtension Clone() => new ExcelServicesOptionsExtension(this);

        public ExcelServicesOptionsExtension WithSupportEnhancedSql(bool enhancedSql)
        {
            var clone = (ExcelServicesOptionsExtension)Clone();
            clone.supportEnhancedSql = enhancedSql;
            return clone;
        }

        /// <summary>
        /// Built once per instance and cached; it cannot go stale, because the flag changes only on
        /// a clone.
        /// </summary>
        public override DbContextOptionsExtensionInfo Info => _info = _info ?? new ExtensionInfo(this, supportEnhancedSql);

        public override void ApplyServices(IServiceCollection services)
        {
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            services.AddEntityFrameworkExcelServices();
        }

        public override int? MinBatchSize => 1;
        
        private sealed class ExtensionInfo : RelationalExtensionInfo
        {
            private int? _hashCode;
            private string _logFragment;
            private bool? _supportEnhancedSql;
            public ExtensionInfo(IDbContextOptionsExtension extension, bool? supportEnhancedSql)
            : base(extension)
            {
                _supportEnhancedSql = supportEnhancedSql;
            }

            public override bool IsDatabaseProvider => true;

            /// <summary>
            /// Contexts whose enhanced-SQL setting differs get separate internal service providers,
            /// because the singleton options would otherwise fail Validate. Null counts as true.
            /// </summary>
            public override int GetServiceProviderHashCode()
            {
                // Worked example: a base hash of 10 with the flag unset gives 10 * 397 = 3970, XOR
                // true's hash 1, so 3971; with false it stays 3970.
                if (!_hashCode.HasValue)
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
