/*
 * Lists table types as a two-column rowset holding a type name and its category. Initialize builds
 * both columns directly as ColumnInfo3 objects, applying StringUtil2.NormalizeCase to each
 * identifier when Context.NormalizeIdentifiers is set. BuildRows takes table and view type names
 * from the connection's GetDataTypeMap, falling back to TABLE and VIEW when there is no map. It
 * emits one row per name, with TABLE or VIEW in the second column.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// TableTypes rowset (for the sys_tableTypes rowset/table(SchemaRowset)).
    /// </summary>
    internal sealed class TableTypesSchema : SchemaRowsetBase
    {
        public TableTypesSchema() : base("sys_tableTypes")
        {
        }
        /// <summary>
        /// Column indexes, used from the getter functions.
        /// </summary>
        public static readonly int NameOrdinal = 0;
        public static readonly int TypeOrdinal = 1;
        /// <summary>
        /// Initialize the column definitions.
        /// </summary>
        public override void Initialize()
        {
            // The array is sized from TypeOrdinal, so exactly two slots, 0 and 1, exist.
            base.Columns = new ColumnInfo2[QueryRewriting.TableTypesSchema.TypeOrdinal + 1];
            // Each identifier argument goes through NormalizeCase only when
            // Context.NormalizeIdentifiers is true, so both columns follow the same casing rule.
            // The numeric and flag arguments are identical for the two columns.
            base.Columns[QueryRewriting.TableTypesSchema.NameOrdinal] = new ColumnInfo3(
                     QueryRewriting.TableTypesSchema.NameOrdinal,
                     Context.NormalizeIdentifiers ? StringUtil2.NormalizeCase("EvdeFen") : "EvdeFen",
                     Context.NormalizeIdentifiers ? StringUtil2.NormalizeCase("SAPERP") : "SAPERP",
                     Context.NormalizeIdentifiers ? StringUtil2.NormalizeCase(RowsetName) : RowsetName,
                     Context.NormalizeIdentifiers ? StringUtil2.NormalizeCase(RowsetName) : RowsetName,
                     Context.NormalizeIdentifiers ? StringUtil2.NormalizeCase("Name") : "Name",
                     Context.NormalizeIdentifiers ? StringUtil2.NormalizeCase("Name") : "Name",
                     16,
                     0,
                     50,
                     0,
                     0,
                     false,
                     false,
                     false,
                     false,
                     false,
                     false,
                     false,
                     null,
                     null,
                     null
                 );
            // This definition differs from the Name column only in its index and in its column
            // name, Type.
            base.Columns[QueryRewriting.TableTypesSchema.TypeOrdinal] = new ColumnInfo3(
                     QueryRewriting.TableTypesSchema.TypeOrdinal,
                     Context.NormalizeIdentifiers ? StringUtil2.NormalizeCase("EvdeFen") : "EvdeFen",
                     Context.NormalizeIdentifiers ? StringUtil2.NormalizeCase("SAPERP") : "SAPERP",
                     Context.NormalizeIdentifiers ? StringUtil2.NormalizeCase(RowsetName) : RowsetName,
                     Context.NormalizeIdentifiers ? StringUtil2.NormalizeCase(RowsetName) : RowsetName,
                     Context.NormalizeIdentifiers ? StringUtil2.NormalizeCase("Type") : "Type",
                     Context.NormalizeIdentifiers ? StringUtil2.NormalizeCase("Type") : "Type",
                     16,
                     0,
                     50,
                     0,
                     0,
                     false,
                     false,
                     false,
                     false,
                     false,
                     false,
                     false,
                     null,
                     null,
                     null
                 );
            // Base setup runs after both slots are filled.
            base.Initialize();
            return;
        }
        /// <summary>
        /// Fetch the contents of the rowset.
        /// </summary>
        public override ResultList<ResultRow> BuildRows(
            IQuerySource wgc,
            ColumnSetNode coK,
            BindParameterList pi)
        {
            Connection godb = (Connection)((ConnectionAdapter)wgc).GetConnection();
            IPathProvider
                ssl =
                    godb.GetDataTypeMap();
            string[]
                tableTypes,
                viewTypes;
            // Include paths become table type names, and exclude paths become view type names.
            if(ssl != null)
            {
                tableTypes = ssl.GetIncludePaths();
                viewTypes = ssl.GetExcludePaths();
            }
            else
            {
                // Without a map the rowset holds exactly two rows: TABLE with category TABLE, then
                // VIEW with category VIEW.
                tableTypes = new string[] { "TABLE" };
                viewTypes = new string[] { "VIEW" };
            }
            ResultRow row_desc;
            /* list of all types */
            ResultList<ResultRow>
                output =
                    new ResultList<ResultRow>();
            ColumnInfo2[]
                columnz =
                    MergeColumns(this.Columns, (XmlNodeBase[])null);
            // none of the user defined columns
            ColumnIndex
                plans =
                    BuildColumnIndex(columnz);
            for(int i = 0; i < tableTypes.Length; i++)
            {
                RowValues
                    resultRow =
                        new RowValues(columnz.Length);
                // Values are appended rather than set by index, so the name must be added before
                // the category to line up with NameOrdinal and TypeOrdinal.
                resultRow.Add(tableTypes[i]);
                // TableType
                resultRow.Add("TABLE");
                // Type
                row_desc =
                    new RowResult(new ResultSource("", new RowSource(false, plans, resultRow, (RowValues)null)), true);
                output.Add(row_desc);
            }
            // View types come after all table types, so the output lists table entries first.
            for(int j = 0; j < viewTypes.Length; j++)
            {
                RowValues
                    resultRow =
                        new RowValues(columnz.Length);
                resultRow.Add(viewTypes[j]);
                // TableType
                resultRow.Add("VIEW");
                // Type
                row_desc =
                    new RowResult(new ResultSource("", new RowSource(false, plans, resultRow, (RowValues)null)), true);
                output.Add(row_desc);
            }
            // The output holds one row per table type followed by one per view type. For example,
            // two include paths and one exclude path give three rows.
            return output;
        }
    }
}
