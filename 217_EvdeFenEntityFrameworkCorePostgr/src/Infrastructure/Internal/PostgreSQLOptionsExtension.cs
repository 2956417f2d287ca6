using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using EvdeFen.EntityFrameworkCore.PostgreSQL.Infrastructure.Internal;
namespace EvdeFen.EntityFrameworkCore.PostgreSQL.Infrastructure.Internal
{
    /// <summary>
    ///     Represents PostgreSQL specific options that have been configured (or defaults).
    /// </summary>
    public class PostgreSQLOptionsExtension : RelationalOptionsExtension
    {
        /// <summary>
        /// Null means never set; PostgreSQLOptions reads null as true.
        /// </summary>
        private bool? supportEnhancedSql;
        /// <summary>
        ///     True if EnhancedSql is supported.
        /// </summary>
        public bool? SupportEnhancedSql => supportEnhancedSql;

        /// <summary>
        ///     Initializes a new instance of the <see cref="PostgreSQLOptionsExtension" /> class.
        /// </summary>
        public PostgreSQLOptionsExtension()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="PostgreSQLOptionsExtension" /> class.
        /// </summary>
        /// <param name="copyFrom"> The options instance to copy the options from. </param>
        protected PostgreSQLOptionsExtension(PostgreSQLOptionsExtension copyFrom) : base(copyFrom)
        {
            supportEnhancedSql = copyFrom.supportEnhancedSql;
        }

        /// <summary>
        ///     Clones this extension.
        /// </summary>
        /// <returns> A clone of this extension. </returns>
        protected override RelationalOptionsExtension Clone() => new PostgreSQLOptionsExtension(this);

        /// <summary>
        ///     Creates a copy of the current object, but with SupportEnhancedSql set to the given value.
        /// </summary>
        /// <param name="enhancedSql">The value to set.</param>
        /// <returns> A <see cref="PostgreSQLOptionsExtension" /> with the given value set. </returns>
        public PostgreSQLOptionsExtension WithSupportEnhancedSql(bool enhancedSql)
        {
            // Extensions are treated as immutable, so the value is set on a clone and the original
            // is left unchanged.
            var clone = (PostgreSQLOptionsExtension)Clone();

            clone.supportEnhancedSql = enhancedSql;

            return clone;
        }

        private DbContextOptionsExtensionInfo _info;
        /// <summary>
        ///     Information/metadata about the extension.
        /// </summary>
        public override DbContextOptionsExtensionInfo Info => _info ??= new ExtensionInfo(this, supportEnhancedSql);

        /// <summary>
        ///     Adds the services required to make PostgreSQL work with the options specified.
        /// </summary>
        /// <param name="services"> The collection to add services to. </param>
        public override void ApplyServices(IServiceCollection services)
        {
            if (services == null)
            {
                throw new System.ArgumentNullException(nameof(services));
            }

            // Registers every provider service whenever these options are applied to an internal
            // service provider.
            services.AddEntityFrameworkPostgreSQL();
        }

        /// <summary>
        /// Batches may hold a single command.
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

            public override bool IsDatabaseProvider => true;

            /// <summary>
            /// The flag is mixed into the hash so that contexts with different SupportEnhancedSql
            /// values get separate service providers. The hash is cached after the first call.
            /// </summary>
            public override int GetServiceProviderHashCode()
            {
                if (_hashCode == null)
                {
                    var hashCode = base.GetServiceProviderHashCode();
                    // 397 is an odd multiplier used to spread the base hash before XOR; an unset
                    // flag counts as true.
                    hashCode = (hashCode * 397) ^ (_supportEnhancedSql ?? true).GetHashCode();
                    _hashCode = hashCode;
                }
                return _hashCode ?? 0;
            }

            public override void PopulateDebugInfo(IDictionary<string, string> debugInfo)
            {
            }
        }
    }
}
