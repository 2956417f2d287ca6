/*
 * Infers a column schema from sample rows and writes one metadata record per column. Start builds
 * a ColumnMap from the PercentageToDecimal and culture settings and the connection's
 * PreferredDateFormats, and reads the scan depth, table name, key and naming options. ProcessRow
 * feeds every named cell into that map and records name/ordinal pairs in two dictionaries that are
 * read only in Complete. Complete takes in any row still left in request.Bo(), writes the primary
 * key first, then writes every other column through WriteColumnMetadata.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    internal class ColumnMetadataProcessor : RowProcessorBase
    {
        /// <summary>
        /// Chooses the branch of Complete: by ordinal through namesByOrdinal, or by the names taken
        /// from the column map.
        /// </summary>
        private bool orderByOrdinal;
        private ColumnMap columnMap;
        private ContextVariableDictionary<int, string> namesByOrdinal;
        /// <summary>
        /// Number of rows to sample before NeedsMoreRows turns false; -1 removes the limit, and 100
        /// is the fallback passed to ImportHelpers.Cq.
        /// </summary>
        private int rowScanDepth;
        private int rowsScanned;
        private string tableName;
        protected internal string primaryKey;
        private bool useSimpleNames;
        private string typeDetectionScheme;
        private ContextVariableDictionary<string, int> ordinalsByName;
        /// <summary>
        /// One list is shared by every WriteColumnMetadata call, so each simple name is produced
        /// against all the names handed out before it.
        /// </summary>
        private ItemList<string> usedSimpleNames = new ItemList<string>();
        
        /// <summary>
        /// Passes false for producesOutput and true for endsPipeline to RowProcessorBase.
        /// </summary>
        public ColumnMetadataProcessor() : base(false, true)
        {
        }

        public override void Start(ImportRequest request)
        {
            ColumnOptions options = new ColumnOptions();
            options.t = ImportHelpers.CN(request.WG("PercentageToDecimal"), false);
            string culture = request.WG("culture");
            // An empty culture leaves options.L unset.
            if (!ImportHelpers.dG(culture))
            {
                options.L = culture;
            }
            IClusterContext connection = (IClusterContext) request.Wl("connection");
            string dateFormats = connection.MM("PreferredDateFormats");
            if (!ImportHelpers.dG(dateFormats))
            {
                options.j = ImportHelpers.Se(dateFormats, true);
            }
            this.columnMap = new ColumnMap(options);
            rowScanDepth = ImportHelpers.Cq(request.WG("RowScanDepth"), 100);
            rowsScanned = 0;
            tableName = request.WG("TableName");
            useSimpleNames = ImportHelpers.CN(request.WG("UseSimpleNames"), false);
            primaryKey = ImportHelpers.Ce(request.WG("PrimaryKey"), "");
            typeDetectionScheme = request.WG("TypeDetectionScheme");
            namesByOrdinal = new ContextVariableDictionary<int, string>();
            ordinalsByName = new ContextVariableDictionary<string, int>();
        }

        public override void ObserveRow(ImportRecord row)
        {
            // Only counts rows; NeedsMoreRows compares this counter with rowScanDepth.
            rowsScanned++;
        }

        public override void ProcessRow(ImportRecord row)
        {
            string[] columns = row.Bx();
            foreach (string column in columns)
            {
                // A column is skipped when it has no entry in row.Bk(), the lookup that gives its
                // ordinal here, or when its name is empty.
                if (row.Bk().ContainsKey(column) && !ImportHelpers.dG(column))
                {
                    int ordinal = (int) row.Bk()[column];
                    // Later rows overwrite earlier pairs, so the ordinal from the last sampled row
                    // wins.
                    ordinalsByName.D(column, ordinal);
                    namesByOrdinal.D(ordinal, column);
                    this.columnMap.v(column, row.pq(column));
                }
            }
        }

        public override bool NeedsMoreRows()
        {
            // With depth 100 this stays true while rowsScanned is 0 through 100, so up to 101 rows
            // are observed. A depth of -1 keeps it true for good.
            bool result = rowsScanned <= rowScanDepth || rowScanDepth == -1;
            return result;
        }

        public override void Complete(ImportRequest request)
        {
            // A row still left in request.Bo() that holds values is processed once more, so its
            // cells count toward the inferred types.
            if (request.Bo().BW().Count > 0)
            {
                ProcessRow(request.Bo());
            }
            if (!ImportHelpers.dG(primaryKey))
            {
                ColumnInfo keyColumn = this.columnMap.v().m(primaryKey);
                // If the key never showed up in any sampled row, a string column named after the
                // key is made up for it.
                if (keyColumn == null)
                {
                    keyColumn = new ColumnInfo(primaryKey);
                    keyColumn.K("string");
                }
                // The key is always written before any other column, with ordinal 1.
                WriteColumn(request, keyColumn, 1);
            }
            if (orderByOrdinal)
            {
                for (int ordinal = 0; ordinal < namesByOrdinal.kC(); ordinal++)
                {
                    string name = namesByOrdinal.m(ordinal);
                    // Skips "rows@next", the key (already written) and gaps in the ordinal range,
                    // where the name is null.
                    bool skip = ImportHelpers.Cr(name, "rows@next") || ImportHelpers.Cr(name, primaryKey) || name == null;
                    if (!skip)
                    {
                        WriteColumn(request, this.columnMap.v().m(name), ordinal);
                    }
                }
            }
            else
            {
                string[] names = ImportHelpers.oq(this.columnMap.g().K());
                foreach (string name in names)
                {
                    bool skip = ImportHelpers.Cr(name, "rows@next") || ImportHelpers.Cr(name, primaryKey);
                    if (!skip)
                    {
                        // ordinalsByName supplies the ordinal each name had in the last row where
                        // it appeared.
                        WriteColumn(request, this.columnMap.v().m(name), ordinalsByName.m(name));
                    }
                }
            }
        }

        private void WriteColumn(ImportRequest request, ColumnInfo column, int ordinal)
        {
            WriteColumnMetadata(request, column, ordinal, true);
        }

        /// <summary>
        /// Fills one column's fields on request and calls request.Bt() only when emit is true, so a
        /// caller passing false gets the fields set without that call.
        /// </summary>
        protected internal virtual void WriteColumnMetadata(ImportRequest request, ColumnInfo column, int ordinal, bool emit)
        {
            request.Bo().pM(null);
            // TypeDetectionScheme "none" forces every column to string; otherwise the value of
            // column.b() is used.
            string dataType = ImportHelpers.Cr(typeDetectionScheme, "none") ? "string" : column.b();
            // With UseSimpleNames the name goes through ImportHelpers.dH and then ImportHelpers.j
            // against usedSimpleNames; otherwise column.A() is used as it is.
            string columnName = useSimpleNames ? ImportHelpers.j((IList<string>) usedSimpleNames, ImportHelpers.dH(column.A()), true) : column.A();
            // When the written name equals the key, the ordinal becomes 1 and IsKey becomes
            // "true", whatever ordinal was passed in.
            if (ImportHelpers.Cr(columnName, primaryKey))
            {
                request.tu("ColumnName", columnName);
                ordinal = 1;
                request.tu("IsKey", "true");
            }
            else
            {
                request.tu("IsKey", "false");
            }
            request.tu("Ordinal", string.Concat(ordinal));
            request.tu("other:Ordinal", string.Concat(ordinal));
            // ColumnName is set here for every column, including the key that was already set
            // above.
            request.tu("ColumnName", columnName);
            request.tu("TableName", tableName);
            request.tu("other:internalname", column.A());
            // The type "unknown" becomes string, and "currency" becomes decimal with the extra
            // field other:iscurrency set to "true".
            if (StringHelper.w(dataType, "unknown"))
            {
                dataType = "string";
            }
            else if (StringHelper.w(dataType, "currency"))
            {
                dataType = "decimal";
                request.tu("other:iscurrency", "true");
            }
            request.tu("DataTypeName", dataType);
            request.tu("IsReadOnly", "false");
            request.tu("Description", "autogenerated.");
            if (emit)
            {
                request.Bt();
            }
        }
    }
}
