/*
 * Fills a shared table dictionary while the metadata reply is read. CollectColumns takes the
 * current Table element, builds one column row per columns_column_name entry with its table name,
 * column name and column type, and hands the list to t under the upper-cased table name. Elements
 * that fail the name check are skipped.
 */
using System;

namespace Compression.Tables
{
    /// <summary>
    /// Collects the columns of each table element of the metadata response
    /// into the table dictionary, keyed by the upper-cased table name.
    /// </summary>
    internal sealed class TableMetadataCollector : ResponseHandler
    {
        /// <summary>
        /// Supplied by RetrieveTables, which keeps this same dictionary for the connection after
        /// the reading is done.
        /// </summary>
        private SyncDictionary<string, RowList> tables;

        public TableMetadataCollector(SyncDictionary<string, RowList> tables)
        {
            this.tables = tables;
        }

        public void CollectColumns(IServiceContext p)
        {
            ResultRow table = p.hX();
            string tableName = table.GetAttr("name");
            if (!TextValidator.Tw(tableName))
            {
                RowList columns = new RowList();
                int columnCount = table.GetAttrCount("columns_column_name");
                for (int i = 0; i < columnCount; i++)
                {
                    ResultRow column = p.hf();
                    column.SetAttr("tablename", tableName);
                    // Name and type are read at the same index i, so the two repeated attributes
                    // are expected to line up entry for entry.
                    column.SetAttr("columnname", table.GetAttr("columns_column_name", i));
                    column.SetAttr("columntype", table.GetAttr("columns_column_type", i));
                    columns.Add(column);
                }
                this.tables.t(tableName.ToUpper(), columns);
            }
        }
    }
}
