/*
 * Base query class that returns a reader's column schema as a DataTable and passes table queries
 * to the driver. Both methods are virtual, so subclasses can replace them.
 */
using System;
using System.Data;

namespace SapConnector
{
internal abstract class TableQueryBase : DatabaseCache
{
#region getters and setters

protected internal void SetBinding(CacheConnection connection) { bns = connection; }

#endregion

#region	public	interfaces

internal virtual DataTable ReadSchemaTable(CacheQuery query, IDataReader reader, ColumnSet<CacheParameter> parameters) 
{
// obtain Schema table
DataTable schemaTable = reader.GetSchemaTable();
return schemaTable;
}

public virtual DataTable QueryTable(String tableName, String[] fields)
{
DataTable table = GetDriver().k(tableName, fields);

return table;

}

#endregion
}
}
