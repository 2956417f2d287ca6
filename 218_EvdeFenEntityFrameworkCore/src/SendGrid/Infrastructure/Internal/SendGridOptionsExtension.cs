/*
 * Options extension that marks the context as using this provider, registers its services and
 * carries one nullable switch, SupportEnhancedSql. Changes never modify an instance:
 * WithSupportEnhancedSql copies the extension through the copy constructor and sets the flag on
 * the copy. Info is built lazily, and its service-provider hash includes the switch, so contexts
 * that differ in it do not share internal services. MinBatchSize is fixed at 1.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.SendGrid.Infrastructure.Internal
{
    public class SendGridOptionsExtension : RelationalOptionsExtension
    {
        /// <summary>
        /// Cached on first read of Info. The copy constructor does not copy it, so every copy
        /// builds its own Info from its own flag value.
        /// </summary>
        private DbContextOptionsExtensionInfo _info;
        /// <summary>
        /// A null value means never set. Readers such as SendGridOptions and the hash code treat
        /// null as true.
        /// </summary>
        public bool? SupportEnhancedSql { get; private set; }

        public SendGridOptionsExtension()
        {
        }

        protected SendGridOptionsExtension(SendGridOptionsExtension copyFrom) : base(copyFrom)
        {
            SupportEnhancedSql = copyFrom.SupportEnhancedSql;
        }

        protected override RelationalOptionsExtension Clone() => new SendGridOptionsExtension(this);

        public SendGridOptionsExtension WithSupportEnhancedSql(bool enhancedSql)
        {
            var clone = (SendGridOptionsExtension)Clone();

            clone.SupportEnhancedSql = enhancedSql;

            return clone;
        }

        /// <summary>
        /// The flag value is captured when Info is first built. If Info were read before a change,
        /// that change would still reach the hash, because changes always produce a new extension
        /// with an empty cache.
        /// </summary>
        public override DbContextOptionsExtensionInfo Info => _info ?? (_info = new ExtensionInfo(this, SupportEnhancedSql));

        public override void ApplyServices(IServiceCollection services)
        {
            if (services == null)
                throw new ArgumentNullException(nameof (services));
            // Called during EF's service setup; all provider registrations happen in
            // AddEntityFrameworkSendGrid.
            SendGridServiceCollectionExtensions.AddEntityFrameworkSendGrid(services);
        }

        /// <summary>
        /// A value of 1 lets a batch be used even when it holds a single command.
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
            /// Returning true tells EF that this extension supplies the database provider, not just
            /// an add-on.
            /// </summary>
            public override bool IsDatabaseProvider => true;

            public override int GetServiceProviderHashCode()
            {
                if (_hashCode == null)
                {
                    // Folds the switch into the key, so contexts with different settings get
                    // separate internal service providers. The multiplier 397 is an odd prime for
                    // spreading bits; null counts as true.
                    _hashCode = base.GetServiceProviderHashCode() * 397 ^ (_supportEnhancedSql ?? true).GetHashCode(); 
                }

                return _hashCode.Value;
            }

            public override void PopulateDebugInfo(IDictionary<string, string> debugInfo)
            {
            }
        }
    }
}
