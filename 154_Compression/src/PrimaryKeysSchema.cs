/*
 * Serves the primary keys table. ReadRows resolves exact catalog, schema and table names plus a
 * column name filter, asks the driver connection for primary keys with their key columns included,
 * drops keys whose column fails the filter, and writes one row per remaining key into the slots
 * named by the Pk*Index fields. Reference columns from the handle are appended after the six fixed
 * ones.
 */
using System;

namespace Compression
{
    internal sealed class PrimaryKeysSchema : SchemaTableBase
    {
        public PrimaryKeysSchema() : base("sys_primarykeys")
        {
        }

        public override void InitializeColumns()
        {
            // Six slots, matching the Pk*Index positions 0 to 5.
            this.Columns = new ColumnInfo[6];
            this.Columns[PkCatalogIndex] = this.CreateVarcharColumn(PkCatalogIndex, "CatalogName", 255);
            this.Columns[PkSchemaIndex] = this.CreateVarcharColumn(PkSchemaIndex, "SchemaName", 255);
            this.Columns[PkTableIndex] = this.CreateVarcharColumn(PkTableIndex, "TableName", 512);
            this.Columns[PkColumnIndex] = this.CreateVarcharColumn(PkColumnIndex, "ColumnName", 512);
            this.Columns[PkKeySeqIndex] = this.CreateSmallIntColumn(PkKeySeqIndex, "KeySeq");
            this.Columns[PkKeyNameIndex] = this.CreateVarcharColumn(PkKeyNameIndex, "KeyName", 255);
            base.InitializeColumns();
        }

        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).GetDriverConnection();
            string catalog = this.ResolveExactName(restrictions, "CatalogName", context);
            string schema = this.ResolveExactName(restrictions, "SchemaName", context);
            string table = this.ResolveExactName(restrictions, "TableName", context);
            SchemaTableBase.NameFilter columnFilter = this.ResolveNameFilter(restrictions, "ColumnName", context);

            ForeignKeyInfo[] keys = null;
            try
            {
                // Only IncludeKeyColumns is set here, so the other request options keep whatever
                // values KeyRequest starts with.
                KeyRequest request = new KeyRequest();
                request.IncludeKeyColumns = true;
                keys = connection.GetPrimaryKeys(catalog, schema, table, request);
            }
            catch (Exception ex)
            {
                // When HandleException returns false the error is swallowed and keys stays null,
                // so an empty list is returned.
                if (this.HandleException(handle, ex))
                {
                    throw;
                }
            }

            if (keys == null)
            {
                return new RowList<BatchResponse>();
            }

            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            ColumnSpec[] references = this.ReadReferences(handle);
            ColumnInfo[] columns = this.AppendReferenceColumns(this.Columns, references);
            ColumnSchema columnSchema = this.BuildColumnIndex(columns);
            for (int index = 0; index < keys.Length; index++)
            {
                ForeignKeyInfo key = keys[index];
                // An escaped pattern is matched as a pattern; otherwise a plain pattern must equal
                // the column name ignoring case; with neither, every key passes.
                if (columnFilter.Escaped != null)
                {
                    if (!StringUtil.MatchesPattern(columnFilter.Escaped, key.GetColumn()))
                    {
                        continue;
                    }
                }
                else if (columnFilter.Pattern != null && !StringUtil.EqualsIgnoreCase(columnFilter.Pattern, key.GetColumn()))
                {
                    continue;
                }
                BatchPartList values = new BatchPartList(columns.Length);
                values.SetCount(columns.Length);
                values.SetValue(PkCatalogIndex, key.GetCatalog());
                values.SetValue(PkSchemaIndex, key.GetSchema());
                values.SetValue(PkTableIndex, key.GetTable());
                values.SetValue(PkColumnIndex, key.GetColumn());
                // KeySeq is written as text, like the other values set here.
                values.SetValue(PkKeySeqIndex, key.GetKeySeq().ToString());
                values.SetValue(PkKeyNameIndex, key.GetKeyName());
                this.FillValues(references, values, key);
                BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Fixed column positions shared by InitializeColumns and ReadRows; each must stay below
        /// the six-slot array size.
        /// </summary>
        public static readonly int PkCatalogIndex = 0;
        public static readonly int PkSchemaIndex = 1;
        public static readonly int PkTableIndex = 2;
        public static readonly int PkColumnIndex = 3;
        public static readonly int PkKeySeqIndex = 4;
        public static readonly int PkKeyNameIndex = 5;
    }
}
