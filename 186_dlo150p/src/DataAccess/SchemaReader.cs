/*
 * Abstract base that returns a data reader's schema table and fetches a named table by restriction
 * values; derived classes may override both.
 */
using System.Data;

namespace DataAccess
{
	internal abstract class SchemaReader : QueryBase
	{
		protected internal void SetConnection(Connection connection) => E = connection;

		/// <summary>
		/// The base version ignores request and options and returns the reader's own schema table.
		/// </summary>
		internal virtual DataTable ReadSchema(SchemaRequest request, IDataReader reader, ColumnOptions<qp> options)
		{
			DataTable schema = reader.GetSchemaTable();
			return schema;
		}

		public virtual DataTable LoadTable(string tableName, string[] restrictions)
		{
			DataTable table = B().k(tableName, restrictions);
			return table;
		}
	}
}
