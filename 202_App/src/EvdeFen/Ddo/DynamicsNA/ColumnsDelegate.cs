/*
 * Writes column metadata for one company or for every company in the catalog. Execute takes the
 * company from the request. With no company, the first schema is listed from the service and its
 * columns are cached, and each later schema replays the same cached ColumnInfo objects with only
 * SchemaName changed. Every column passes through WriteColumn, which puts a vendorPaymentId key
 * column ahead of the first applyVendorEntries column, prefixes that table's real names and marks
 * complex-typed columns as not updateable. The mode field tells WriteColumn whether to cache as it
 * writes.
 */
namespace EvdeFen.Ddo.DynamicsNA
{
	using System;
	using System.Data;
	using System.Data.Common;
	using EvdeFen.Ddo.DynamicsNA.Utilities;

    // Lists the columns; applyVendorEntries gets an extra vendorPaymentId column
    internal partial class ColumnsDelegate : ODataColumns, IDelegate
    {
        /// <summary>
        /// Company stamped onto every written column; ListAllSchemas changes it before each pass.
        /// </summary>
        private string schemaName;
        /// <summary>
        /// Filled while the first schema is listed, including the added vendorPaymentId column, and
        /// replayed for the other schemas.
        /// </summary>
        private ItemList<ColumnInfo> cachedColumns;
        private ListMode mode;
        /// <summary>
        /// Remembers the applyVendorEntries table that already got its vendorPaymentId column, so
        /// the column is added once even when cached columns are replayed.
        /// </summary>
        private string lastTable = null;

    #region Listing Methods
        public void Execute(IProvider provider)
        {
            connection = (Connection)provider.GetValue("connection");
            schemaName = ODataRequest.GetCompanyName(provider, connection);
            this.provider = provider;

            if(!Tools.IsNullOrEmpty(schemaName))
                ListSingleSchema();
            else
                this.ListAllSchemas();
        }

        private void ListAllSchemas()
        {
            try
            {
                SchemaInfo[] schemas = connection.GetSchemas(connection.GetCatalog());
                for(int i = 0; i < schemas.Length; i++)
                {
                    schemaName = schemas[i].GetName();
                    //The columns are the same for every company, so they are requested once
                    if(i == 0)
                        ListAndCache();
                    else
                        WriteCachedColumns();
                }
            }
            catch(Exception ex)
            {
                // Any failure while listing, including one from the first schema's request,
                // surfaces as a DriverException that wraps the original.
                throw new DriverException(ex);
            }
        }

        private void ListSingleSchema()
        {
            mode = ListMode.Write;
            ListColumns(provider, new ODataRequest());
        }

        private void ListAndCache()
        {
            if(cachedColumns == null)
                cachedColumns = new ItemList<ColumnInfo>();

            mode = ListMode.WriteAndCache;
            ListColumns(provider, new ODataRequest());
        }

        private void WriteCachedColumns()
        {
            mode = ListMode.Write;
            for(int i = 0; i < cachedColumns.Size(); i++)
                WriteColumn(cachedColumns.Get(i));
        }

        protected internal override void WriteColumn(ColumnInfo column)
        {
            if(Tools.IsEqual(column.TableName, "applyVendorEntries"))
                AddVendorPaymentIdColumn(column);

            // In WriteAndCache mode the same object is written and then stored, so the changes
            // PrepareColumn makes are what later schemas replay.
            PrepareColumn(column);

            if(mode == ListMode.WriteAndCache)
            {
                base.WriteColumn(column);
                cachedColumns.Add(column);
            }
            else if(mode == ListMode.Write)
            {
                base.WriteColumn(column);
            }
        }

        private void PrepareColumn(ColumnInfo column)
        {
            // The StartsWith check keeps replayed cached columns from being prefixed twice; for
            // example RealName amount becomes applyvendorentries_amount once and stays that way.
            if(Tools.IsEqual(column.TableName, "applyVendorEntries")
                && !Tools.IsEqual(column.ColumnName, "vendorPaymentId")
                && !Tools.StartsWith(column.RealName, "applyvendorentries_", false))
                column.RealName = "applyvendorentries_" + column.RealName;

            if(Tools.StartsWith(column.EdmType, "NAV.ComplexTypes", true))
                column.IsUpdateable = false;

            column.SchemaName = schemaName;
        }

        private void AddVendorPaymentIdColumn(ColumnInfo column)
        {
            //Only once per table
            if(Tools.IsEqual(column.TableName, lastTable))
                return;

            // Set before WriteColumn recurses on the new column, whose table name matches, so the
            // recursive call returns here at once instead of adding another.
            lastTable = column.TableName;
            // The same value 16 goes to the type mapper and into DataType, so the type name agrees
            // with the column's data type.
            string typeName = Tools.NormalizeTypeName(connection.GetTypeMapper().GetTypeName(16));

            ColumnInfo idColumn = new ColumnInfo();
            idColumn.ColumnName = "vendorPaymentId";
            idColumn.DataType = 16;
            idColumn.TypeName = typeName;
            idColumn.RealName = "vendorPaymentId";
            idColumn.IsKey = true;
            idColumn.IsReadOnly = false;
            idColumn.IsNullable = true;
            idColumn.IsUnique = false;
            idColumn.IsAutoIncrement = false;
            idColumn.IsHidden = false;
            idColumn.IsLong = false;
            // Table attributes are copied from the column that triggered the insert, so the key
            // column lands in the same table and is written just before that column.
            idColumn.TableName = column.TableName;
            idColumn.CatalogName = column.CatalogName;
            idColumn.SchemaName = column.SchemaName;
            idColumn.TableRealName = column.TableRealName;
            idColumn.TableHref = column.TableHref;
            idColumn.TableKind = column.TableKind;
            idColumn.EntitySet = column.EntitySet;
            idColumn.TableType = column.TableType;
            idColumn.TableInfo = column.TableInfo;
            WriteColumn(idColumn);
        }

        public string GetContentType()
        {
            return "";
        }
    #endregion
    }
}
