/*
 * Supplies EF Core with command builders that produce JSONRelationalCommand instances. It also
 * exposes the type mapping source it receives through IRelationalContext.
 */
using EvdeFen.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.JSON.Infrastructure;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using Annotations;

namespace EvdeFen.EntityFrameworkCore.JSON.Storage
{
	public class JSONCommandBuilderFactory : RelationalCommandBuilderFactory, IRelationalContext
	{
		private IDiagnosticsLogger<DbLoggerCategory.Database.Command> _logger;
		private IRelationalTypeMappingSource _relationalTypeMapper;
		private RelationalCommandBuilderDependencies _dependencies;

		public IDiagnosticsLogger<DbLoggerCategory.Database.Command> Logger => _logger;
		public IRelationalTypeMappingSource TypeMapper => _relationalTypeMapper;

		public JSONCommandBuilderFactory(RelationalCommandBuilderDependencies dependencies) 
			:base(dependencies)
		{
			_dependencies = dependencies;
			// The type mapper is taken from the same dependencies that each builder receives.
			_relationalTypeMapper = dependencies.TypeMappingSource;
		}
		/// <summary>
		/// Returns a fresh builder on every call, because a builder must not be reused after Build.
		/// </summary>
		public override IRelationalCommandBuilder Create()
		{
			return new JSONCommandBuilder(_dependencies);
		}
	}
}
