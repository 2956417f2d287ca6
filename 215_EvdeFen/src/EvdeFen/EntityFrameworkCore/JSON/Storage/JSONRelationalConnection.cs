/*
 * Opens JSON database connections for EF Core. As each connection is created, it asks the
 * connection's own property table whether query passthrough is enabled and records the answer in
 * QueryPassthrough.
 */
using System;
using System.Data.Common;
using System.Data.CData.JSON;
using System.Text;
using Microsoft.EntityFrameworkCore.Storage;
using System.Transactions;
using Microsoft.Extensions.Logging;
using EvdeFen.EntityFrameworkCore.JSON.Storage.Internal;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Internal;
using Annotations;

namespace EvdeFen.EntityFrameworkCore.JSON.Storage
{
	public class JSONRelationalConnection : RelationalConnection, IJSONConnection, IDataAdapterFactory
	{
		public bool QueryPassthrough { get; set; } = false;
		static JSONRelationalConnection()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		public JSONRelationalConnection(RelationalConnectionDependencies dependencies)
			: base(dependencies)
		{}

		protected override DbConnection CreateDbConnection()
		{
			JSONConnection connection = new JSONConnection(ConnectionString);

			using (var command = connection.CreateCommand())
			{
				command.CommandText = $"SELECT Value FROM sys_connection_props WHERE Name = 'Query Passthrough'";
				var result = command.ExecuteScalar();

				// A string "true" in any letter case sets the flag. Any other string leaves the
				// previous value, which is false by default. A null, DBNull or non-string result
				// sets the flag to false. For example, "TRUE" gives true, and no row gives false.
				if (result != null && result != DBNull.Value && result is string)
				{
					if (((string)result).Equals("true", StringComparison.OrdinalIgnoreCase))
					{
						QueryPassthrough = true;
					}
				}
				else
				{
					QueryPassthrough = false;
				}
			}

			return connection;
		}

		/// <summary>
		/// Returns a new adapter on each call.
		/// </summary>
		public DbDataAdapter CreateDataAdapter()
		{
			return new JSONDataAdapter();
		}
	}
}
