/*
 * Reads a JSON data source's schema for EF Core scaffolding. It opens a JSONConnection from the
 * connection string and passes the work of both Create overloads to the base class. Each
 * constructor registers the code-pages encoding provider, which makes legacy code-page encodings
 * available to .NET Core.
 */
using System.Text;
using Annotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using System.Data.CData.JSON;
using System.Data.Common;

namespace EvdeFen.EntityFrameworkCore.JSON.Scaffolding.Internal
{
	public class JSONDatabaseModelFactory : ScaffoldingLoggerBase
	{
		/// <summary>
		/// Passes a null logger to the base class for callers that have no diagnostics logger.
		/// </summary>
		public JSONDatabaseModelFactory()
			: base(null)
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}
		
		public JSONDatabaseModelFactory(IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger)
			: base(logger)
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}
		
		protected override DbConnection CreateConnection(string connectionString)
		{
			return new JSONConnection(connectionString);
		}

		public override DatabaseModel Create(string connectionString, DatabaseModelFactoryOptions options)
		{
			return base.Create(connectionString, options);
		}

		public override DatabaseModel Create(DbConnection connection, DatabaseModelFactoryOptions options)
		{
			return base.Create(connection, options);
		}
	}
}
