using System.Data.Common;
using System.Text;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Dto.TypeMappings;

namespace EvdeFen.EntityFrameworkCore.Storage
{
	/// <summary>
	/// Only checks whether the connection's catalog exists. Creating, deleting and checking for
	/// tables throw NotSupportedException.
	/// </summary>
	public class CDataDatabaseCreator : RelationalDatabaseCreator
	{
		public CDataDatabaseCreator(RelationalDatabaseCreatorDependencies dependencies) : base(dependencies)
		{
		}
        public override void Create()
        {
            throw new System.NotSupportedException();
        }

        public override void Delete()
        {
            throw new System.NotSupportedException();
        }

        public override bool Exists()
        {
			// Unless multi-catalog is supported, return true
			bool result = true;

			// Attempt to determine whether the CDataDatabase exists in the connection
			DbConnection connection = Dependencies.Connection.DbConnection;
			StringBuilder sb = new StringBuilder();

			// If the provider supports multiple catalogs
			sb.Append("SELECT VALUE FROM SYS_SQLINFO WHERE NAME = '")
				.Append("SUPPORTS_MULTIPLE_CATALOGS").Append("'");
			DbCommand command = connection.CreateCommand();
			command.CommandText = sb.ToString();
			command.CommandType = System.Data.CommandType.Text;
			// SYS_SQLINFO returns the multi-catalog flag as text, which is cast to string before
			// parsing.
			object value = command.ExecuteScalar();
			bool multiCatalog = false;
			if (ConfigHelper.ParseFlag((string)value, false)) {
				multiCatalog = true;
			}

			// If this is not a multi-catalog data source, create as default
			if (!multiCatalog) {
				// A single-catalog source always counts as existing, without reading the catalog
				// list.
				command.Dispose();
				return true;
			}

			// Otherwise check the catalog list for the specified catalog
			sb = new StringBuilder();
			sb.Append("SELECT CatalogName FROM SYS_CATALOGS");
			result = false;
			// The catalog to find is connection.Database. Matching is ordinal and
			// case-insensitive, and the first match ends the scan. An empty catalog list leaves
			// the result false.
			string catalog = connection.Database;
			command.CommandText = sb.ToString();
			command.CommandType = System.Data.CommandType.Text;
			DbDataReader reader = command.ExecuteReader();
			while (reader.Read())
			{
				if (reader.GetString(0).Equals(
					catalog, System.StringComparison.OrdinalIgnoreCase))
				{
					result = true;
					break;
				}
			}

			// Return the result
			reader.Dispose();
			command.Dispose();
			return result;
        }

		/// <summary>
		/// Determines whether or not the underlying database has any
		/// tables associated with it.
		/// </summary>
		/// <returns>true if the underlying database has any tables associated with it; otherwise, false.</returns>
		public override bool HasTables()
        {
            throw new System.NotSupportedException();
        }
    }
}
