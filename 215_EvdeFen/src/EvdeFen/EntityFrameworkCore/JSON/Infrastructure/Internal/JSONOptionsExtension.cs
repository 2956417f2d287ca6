/*
 * Holds the JSON provider's per-context settings and tells EF Core to treat the provider as a
 * database provider. The extension is immutable: WithSupportEnhancedSql and the copy constructor
 * produce new instances, and ApplyServices registers the provider's services. The nested
 * ExtensionInfo takes its SupportEnhancedSql value when it is created. Its service-provider hash
 * includes that flag, so contexts whose flag differs are given separate internal service
 * providers.
 */
using System;
using System.Collections.Generic;
using EvdeFen.EntityFrameworkCore.JSON;
using EvdeFen.EntityFrameworkCore.JSON.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.JSON.Infrastructure.Internal
{
	public class JSONOptionsExtension : RelationalOptionsExtension
	{
		public bool? SupportEnhancedSql { get; private set; }

		public JSONOptionsExtension()
		{

		}

		protected JSONOptionsExtension(JSONOptionsExtension copyFrom) : base(copyFrom) 
		{
			this.SupportEnhancedSql = copyFrom.SupportEnhancedSql;
		}
		protected override RelationalOptionsExtension Clone() => new JSONOptionsExtension(this);

		/// <summary>
		/// Works on a clone so that options already built from this instance keep their old value.
		/// </summary>
		public JSONOptionsExtension WithSupportEnhancedSql(bool enhancedSql)
		{
			var clone = (JSONOptionsExtension)this.Clone();
			clone.SupportEnhancedSql = enhancedSql;
			return clone;
		}
		private DbContextOptionsExtensionInfo? _info;

		/// <summary>
		/// Created lazily and cached per instance. A clone starts with no cached info, because the
		/// copy constructor does not copy _info.
		/// </summary>
		public override DbContextOptionsExtensionInfo Info => _info ??= new ExtensionInfo(this, this.SupportEnhancedSql);

		#region API Select
		
		public override void ApplyServices(IServiceCollection services)
		{
			if (services == null)
				throw new ArgumentNullException(nameof(services));

			services.AddEntityFrameworkJSON();
		}
		public override int? MinBatchSize => 1;
		#endregion

		#region API Select
		private sealed class ExtensionInfo : RelationalExtensionInfo
		{
			private int? _hashCode;
			private string? _logFragment;
			private bool? _supportEnhancedSql;


			public ExtensionInfo(IDbContextOptionsExtension extension, bool? supportEnhancedSql) : base(extension)
			{
				_supportEnhancedSql = supportEnhancedSql;
			}

			#region API Select
			public override bool IsDatabaseProvider => true;
			#endregion

			#region API Select

			public override int GetServiceProviderHashCode()
			{
				if (_hashCode == null)
				{
					// A null flag hashes the same as true, matching JSONOptions, which also treats
					// null as true. Unset and UseEnhancedSql(true) therefore share one service
					// provider, while false gets its own.
					_hashCode = (base.GetServiceProviderHashCode() * 397) ^ (_supportEnhancedSql ?? true).GetHashCode();
				}

				return _hashCode.Value;
			}
			#endregion

			public override void PopulateDebugInfo(IDictionary<string, string> debugInfo)
			{

			}
		}
		#endregion
	}
}
