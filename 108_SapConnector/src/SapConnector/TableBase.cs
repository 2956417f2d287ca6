/*
 * Abstract reader base that keeps connection keys given through SetContext and offers two
 * overridable reads. The schema read returns the data reader's own schema table and ignores its
 * context and column arguments, while the row fetch hands the table and column names to the source
 * returned by GetSource.
 */
using nsoftware.Sys.Internal.Public;
using System;

namespace SapConnector
{
    abstract class TableBase : ReaderBase
    {
        protected internal void SetContext(ConnectionKeys keys)
        {
            connectionKeys = keys;
        }
        internal virtual System.Data.DataTable ReadSchemaTable(ReadSchemaContext context, System.Data.IDataReader reader, ColumnCollection<RowRecord> columns)
        {
            System.Data.DataTable schema = reader.GetSchemaTable();
            return schema;
        }
        public virtual System.Data.DataTable FetchRows(String tableName, String[] columnNames)
        {
            System.Data.DataTable rows = GetSource().FetchRows(tableName, columnNames);
            return rows;
        }
    }
}
