using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace EvdeFen.EntityFrameworkCore.MicrosoftProject.Infrastructure.Internal;

/// <summary>
/// Options extension class for Microsoft Project. Stores a flag which determines the EF Core SQL support.
/// </summary>
public class MicrosoftProjectOptionsExtension : RelationalOptionsExtension
{
    
        /// <summary>
        /// Null means unset; readers treat it as true.
        /// </summary>
        private bool? supportEnhancedSql;

        private long? hashCode;
        private DbContextOptionsExtensionInfo? _info;
        

        /// <summary>
        /// Flag to use and toggle enhanced SQL support; null when it has not been set.
        /// </summary>
        public bool? SupportEnhancedSql => supportEnhancedSql;

        /// <summary>
        /// Base constructor for the Microsoft Project options extension class.
        /// </summary>
        public MicrosoftProjectOptionsExtension()
        {
        }
        
        /// <summary>
        /// Overloaded constructor for independent copies of the options extension class.
        /// </summary>
        /// <param name="copyFrom">The options extension class to copy.</param>
        protected MicrosoftProjectOptionsExtension(MicrosoftProjectOptionsExtension copyFrom)
            : base(copyFrom)
        {
            // Only the flag is copied here; the base copy constructor carries the relational
            // settings such as connection and batch sizes.
            supportEnhancedSql = copyFrom.supportEnhancedSql;
            
        }
        

        /// <summary>
        /// Clone method to return a case-specific instance of the Microsoft Project options extension class.
        /// </summary>
        /// <returns>Cloned instance of the Microsoft Project options extension class.</returns>
        protected override RelationalOptionsExtension Clone() => new MicrosoftProjectOptionsExtension(this);

        /// <summary>
        /// Mutator method to set the enhanced SQL support flag; if set true, enhanced SQL is in effect.
        /// </summary>
        /// <param name="enhancedSql">Enable (true) or disable (false) enhanced SQL support.</param>
        /// <returns>Copy of the Microsoft Project options extension class instance with the updated flag.</returns>
        public MicrosoftProjectOptionsExtension WithSupportEnhancedSql(bool enhancedSql)
        {
            // Options extensions are used as immutable values, so the flag is set on a copy and
            // this instance is left unchanged.
            var clone = (MicrosoftProjectOptionsExtension)Clone();
            clone.supportEnhancedSql = enhancedSql;
            return clone;
        }

        /// <summary>
        /// Extension information property. Stores the critical information about the extension for customization.
        /// </summary>
        public override DbContextOptionsExtensionInfo Info => this._info ?? (_info = new ExtensionInfo(this, this.supportEnhancedSql));

        /// <summary>
        /// Applies the services for the Microsoft Project options extension with the given service collection.
        /// </summary>
        /// <param name="services">The service collection.</param>
        public override void ApplyServices(IServiceCollection services)
        {
            if (services == null)
                throw new ArgumentNullException(nameof(services));
            // Adding the provider services here lets EF Core register them when it builds its
            // internal service provider for these options.
            services.AddEntityFrameworkMicrosoftProject();
        }

        /// <summary>
        /// Minimum batch size. Force to 1.
        /// </summary>
        public override int? MinBatchSize => 1;

        /// <summary>
        /// Describes this extension to EF Core; it is created lazily once per extension instance,
        /// with the flag captured at that time.
        /// </summary>
        private sealed class ExtensionInfo : RelationalExtensionInfo
        {
            private int? _hashCode;
            private string? _logFragment;
            private readonly bool? _supportEnhancedSql;

            public ExtensionInfo(
                IDbContextOptionsExtension extension,
                bool? supportEnhancedSql)
                : base(extension)
            {
                _supportEnhancedSql = supportEnhancedSql;
            }
            

            /// <summary>
            /// Marks this extension as the database provider, which EF Core requires so that only
            /// one provider is configured.
            /// </summary>
            public override bool IsDatabaseProvider => true;

            /// <summary>
            /// Contexts whose options hash the same share one internal service provider, so the
            /// flag is mixed in to keep differing settings apart.
            /// </summary>
            public override int GetServiceProviderHashCode()
            {
                if (_hashCode == null)
                {
                   
                        // Multiplying by 397 before XOR spreads the base hash so it is not
                        // cancelled by the flag's hash; null, false and true each hash
                        // differently.
                        _hashCode = (base.GetServiceProviderHashCode() * 397)
                            ^ (_supportEnhancedSql == null ? 2 : _supportEnhancedSql.Value ? 1 : 0);
                    
                }

                // The hash is computed once and then cached.
                return _hashCode.Value;
            }

        
            public override void PopulateDebugInfo(IDictionary<string, string> debugInfo)
            {

            }
        }
    }
