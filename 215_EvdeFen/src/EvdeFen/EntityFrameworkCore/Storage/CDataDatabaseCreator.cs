/*
 * Database creator in which only Exists does real work; Create, Delete and HasTables throw
 * NotSupportedException. Exists first asks SYS_SQLINFO whether the engine supports multiple
 * catalogs. If not, the connection itself stands for the database and the answer is true. If so,
 * SYS_CATALOGS is scanned for the connection's Database name.
 */
using System;
using System.Text;
using Microsoft.EntityFrameworkCore.Storage;
using Annotations;

namespace EvdeFen.EntityFrameworkCore.Storage
{
    public class CDataDatabaseCreator : RelationalDatabaseCreator
    {
        public CDataDatabaseCreator(RelationalDatabaseCreatorDependencies dependencies) : base(dependencies)
        {
        }

        public override void Create()
        {
            throw new NotSupportedException();
        }

        public override void Delete()
        {
            throw new NotSupportedException();
        }

        public override bool Exists()
        {
            // The connection is used as it is; this method neither opens nor closes it.
            System.Data.Common.DbConnection connection = Dependencies.Connection.DbConnection;
            bool supportsCatalogs = false;
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT VALUE FROM SYS_SQLINFO WHERE NAME = '").Append("SUPPORTS_MULTIPLE_CATALOGS").Append("'");

            System.Data.Common.DbCommand command = connection.CreateCommand();
            command.CommandText = sb.ToString();
            command.CommandType = System.Data.CommandType.Text;

            // The scalar is cast to string, so a null result reaches ParseBool as null with false
            // passed as the fallback.
            object result = command.ExecuteScalar();
            if (DatabaseHelper.ParseBool((String) result, false))
            {
                supportsCatalogs = true;
            }
            if (!supportsCatalogs)
            {
                // DB does not support catalogs, therefore it's acting as a database
                // would in any other DB and exists() will always return true
                return true;
            }

            sb = new StringBuilder();
            sb.Append("SELECT CatalogName FROM SYS_CATALOGS");
            bool exists = false;
            // The catalog searched for is the one named by the connection's Database property.
            string catalog = connection.Database;

            // The same command object is reused for the second query.
            command.CommandText = sb.ToString();
            command.CommandType = System.Data.CommandType.Text;

            System.Data.Common.DbDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                // Compared ordinally ignoring case, and the scan stops at the first match.
                if (reader.GetString(0).Equals(catalog, StringComparison.OrdinalIgnoreCase))
                {
                    exists = true;
                    break;
                }
            }
            // The reader is closed only after the scan finishes, before the result is returned.
            reader.Close();
            return exists;
        }

        public override bool HasTables()
        {
            throw new NotSupportedException();
        }
    }
}
