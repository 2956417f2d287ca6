/*
 * Publishes a single-row rowset named sys_information. Initialize declares ten text columns at the
 * fixed indexes listed at the bottom of the class, each with its own maximum length. GetRowset
 * fills one ColumnList with a value for every column, each taken from FeatureNames.j under the
 * same key as the column's caption. Restrictions and the requested column list are ignored, so
 * every call returns that same single row with all ten cells set.
 */
using System;


namespace ExcelOnline.Settings {
    ///<summary>
    ///See the help file for a detailed description.
    ///</summary>
    internal sealed class InformationRowset : RowsetBase {

        ///<summary>
        ///Initializes a new instance of the schema.
        ///</summary>
        public InformationRowset()
            : base("sys_information") {
        }

        ///<summary>
        ///Retrieves the schema-specific columns.
        ///</summary>
        public override void Initialize() {
            A = 10;

            dzp = new ColumnDefinition[] { };

            I = new FieldDescriptor[A + dzp.Length];
            I[ProductColumn] = X(ProductColumn, "Product", 255);
            I[VersionColumn] = X(VersionColumn, "Version", 2000);
            I[DatasourceColumn] = X(DatasourceColumn, "Datasource", 255);
            I[NodeIdColumn] = X(NodeIdColumn, "NodeId", 2000);
            I[HelpUrlColumn] = X(HelpUrlColumn, "HelpURL", 2000);
            I[LicenseColumn] = X(LicenseColumn, "License", 255);
            I[LocationColumn] = X(LocationColumn, "Location", 4096);
            I[EnvironmentColumn] = X(EnvironmentColumn, "Environment", 255);
            I[DataSyncVersionColumn] = X(DataSyncVersionColumn, "DataSyncVersion", 255);
            I[DataSyncCategoryColumn] = X(DataSyncCategoryColumn, "DataSyncCategory", 255);

            base.Initialize();
        }

        ///<summary>
        ///Retrieves runtime metadata.
        ///</summary>
        public override IssueList<RowData> GetRowset(DataSourceBase defn, QueryNode restrictValues, Options columnList) {

            IssueList<RowData> returnRows = new IssueList<RowData>();

            ColumnList mapping = new ColumnList(I.Length);
            // The row is sized from I.Length, so its positions line up one-to-one with the
            // descriptor indexes.
            mapping.q(I.Length);
            // Each lookup key matches the caption given in Initialize, for example "HelpURL" for
            // HelpUrlColumn at index 4, so a renamed caption needs the same change here.
            mapping.o(ProductColumn, FeatureNames.j("Product"));
            mapping.o(VersionColumn, FeatureNames.j("Version"));
            mapping.o(DatasourceColumn, FeatureNames.j("Datasource"));
            mapping.o(NodeIdColumn, FeatureNames.j("NodeId"));
            mapping.o(HelpUrlColumn, FeatureNames.j("HelpURL"));
            mapping.o(LicenseColumn, FeatureNames.j("License"));
            mapping.o(LocationColumn, FeatureNames.j("Location"));
            mapping.o(EnvironmentColumn, FeatureNames.j("Environment"));
            mapping.o(DataSyncVersionColumn, FeatureNames.j("DataSyncVersion"));
            mapping.o(DataSyncCategoryColumn, FeatureNames.j("DataSyncCategory"));

            // The finished ColumnList becomes the only row. It is wrapped in a RowDefinition over
            // dzq, with the fourth argument explicitly null.
            RowData row = new RowResult(new RowEnvelope("", new RowDefinition(false, dzq, mapping, (ColumnList)null)), true);
            returnRows.Add(row);

            return returnRows;
        }

        public static readonly int ProductColumn = 0;
        public static readonly int VersionColumn = 1;
        public static readonly int DatasourceColumn = 2;
        public static readonly int NodeIdColumn = 3;
        public static readonly int HelpUrlColumn = 4;
        public static readonly int LicenseColumn = 5;
        public static readonly int LocationColumn = 6;
        public static readonly int EnvironmentColumn = 7;
        public static readonly int DataSyncVersionColumn = 8;
        public static readonly int DataSyncCategoryColumn = 9;
    }
}
