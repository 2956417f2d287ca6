/*
 * Reports tables that carry a location, as the sys_schema_files rowset with catalog, schema, name,
 * type and location columns. GetRowset reads catalog, schema and name restrictions and asks the
 * connection behind the factory for matching table information, using a gIx flag set. It emits one
 * row per table, except those whose "Location" property ValueHelper.kV rejects. A failed lookup is
 * wrapped in a ConnectorException, and a null result yields an empty list.
 */
using System;


namespace ExcelOnline.Settings {
    ///<summary>
    ///See the help file for a detailed description.
    ///</summary>
    internal sealed class SchemaFilesRowset : RowsetBase {

        ///<summary>
        ///Initializes a new instance of the schema.
        ///</summary>
        public SchemaFilesRowset()
            : base("sys_schema_files") {
        }

        ///<summary>
        ///<para>Retrieves the schema-specific columns.</para>
        ///</summary>
        public override void Initialize() {
            A = 5;

            dzp = new ColumnDefinition[] { };

            I = new FieldDescriptor[A + dzp.Length];
            I[CatalogNameColumn] = X(CatalogNameColumn, "CatalogName", 255);
            I[SchemaNameColumn] = X(SchemaNameColumn, "SchemaName", 255);
            I[NameColumn] = X(NameColumn, "Name", 255);
            I[TypeColumn] = X(TypeColumn, "Type", 255);
            I[LocationColumn] = X(LocationColumn, "Location", 2000);

            base.Initialize();
        }

        ///<summary>
        ///<para>Retrieves runtime metadata.</para>
        ///</summary>
        public override IssueList<RowData> GetRowset(DataSourceBase factory, QueryNode restrictValues, Options columnList) {

            // The factory must be a ProviderWrapper whose ID() returns a DataProvider2; anything
            // else throws InvalidCastException here.
            DataProvider2 connection = (DataProvider2)((ProviderWrapper)factory).ID();
            string catalog = m(restrictValues, "CatalogName", columnList);
            string schema = m(restrictValues, "SchemaName", columnList);
            string table = m(restrictValues, "Name", columnList);

            gIx flags = new gIx();
            // j is read from the connection's setting for ColumnKind.wf and Y from the default
            // format's setting for ColumnKind.hI. N, C and X are fixed.
            flags.j = connection.NK(ColumnKind.wf, true);
            flags.N = false;
            flags.C = true;
            flags.X = true;
            flags.Y = OperationRegistry.DefaultFormat.t(ColumnKind.hI, true);

            SchemaInfo[] tableInformation;
            try {
                // The three restrictions are passed as catalog, schema and table, with the fourth
                // argument null.
                tableInformation = connection.X(catalog, schema, table, null, flags);
            }
            catch (Exception ex) {
                // The lookup's exception is wrapped with the text from ValueHelper.Wg, keeping the
                // original as the inner exception.
                throw new ConnectorException("", ValueHelper.Wg(ex), ex);
            }

            // A null result returns a new empty list instead of failing in the loop below.
            if (tableInformation == null) {
                return new IssueList<RowData>();
            }
            IssueList<RowData> returnRows = new IssueList<RowData>();
            for (int index = 0; index < tableInformation.Length; index++) {

                SchemaInfo individualTableInformation = tableInformation[index];

                string location = individualTableInformation.pU("Location");
                // Tables for which ValueHelper.kV(location) is true are skipped, so the result can
                // hold fewer rows than tableInformation has entries.
                if (ValueHelper.kV(location)) {
                    continue;
                }

                ColumnList mapping = new ColumnList(I.Length);
                mapping.q(I.Length);
                // n(), H(), C() and E() fill catalog, schema, name and type, in the same order as
                // the index fields.
                mapping.o(CatalogNameColumn, individualTableInformation.n());
                mapping.o(SchemaNameColumn, individualTableInformation.H());
                mapping.o(NameColumn, individualTableInformation.C());
                mapping.o(TypeColumn, individualTableInformation.E());
                mapping.o(LocationColumn, location);

                RowData row = new RowResult(new RowEnvelope("", new RowDefinition(false, dzq, mapping, (ColumnList)null)), true);

                returnRows.Add(row);
            }
            return returnRows;
        }

        public static readonly int CatalogNameColumn = 0;
        public static readonly int SchemaNameColumn = 1;
        public static readonly int NameColumn = 2;
        public static readonly int TypeColumn = 3;
        public static readonly int LocationColumn = 4;
    }
}
