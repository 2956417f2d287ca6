namespace DataProvider {
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Data.Common;
    using System.Data.Odbc;
    using System.Collections;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1004", Justification="The pluggability model is expected to enable form editors for transforms.")] 
    internal class DuplicateColumnRenamer : RecordProcessor {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCodeRule", Justification = "This is just a field to pass around.")]
        protected internal bool FillMissingRows;
        bool headerRow;
        bool pushDummy;
        bool generatesMetadata;
        CookieJar columnIndexes = null;
        CookieJar nameCounts = null;
        bool respectCase;

        /// <summary>
        /// Reads configuration information from a transform property collection.
        /// </summary>
        /// <param name="config">The list of properties for this transform.</param>
        public override void OnInitialize(RequestContext config) {
            this.headerRow = StringUtil.tX(config.La("header"), false);
            this.pushDummy = StringUtil.tX(config.La("transform:pushdummy"), false);
            this.columnIndexes = new CookieJar();
            this.nameCounts = new CookieJar();
            this.FillMissingRows = false;
            this.respectCase = StringUtil.tX(config.La("transform:respectcase"), false);
        }
        /// <summary>
        /// Performs the work of the transform.
        /// </summary>
        /// <param name="rowData">The information about the rows returned
        /// from the script.</param>
        public override void ProcessRecord(AttributeCollection2 rowData) {
            int index;
            object name;

            // The column map is built only from the first row that reaches this step, and every
            // later row reuses it. So whatever arrives first fixes the column names for the whole
            // result.
            if (columnIndexes.d() == 0) {
                generatesMetadata = true;
				index = 0;

				// "rows@next" always takes index 0, so real columns start at index 1.
				// ColumnMetadataWriter skips this name when it writes column metadata.
				columnIndexes.U("rows@next", index++);

				foreach (object item in rowData.Ok()) {
                    name = item;
					if ((name != null) && (name is string)) {
						// String names are normalized before the blank test below, so a name that
						// becomes empty after normalizing is treated as unnamed.
						name = StringUtil.IA(StringUtil.It((string)name));
					}
					// Null or empty names get a generated name from UnnamedColumnName, but they
					// still use up their position index.
					if ((name == null) || (((name is string) && ((string)name).Length == 0))) {
						AddColumn(UnnamedColumnName(index), index++);
					}
					else {
						// A TypeMappingList entry expands into several columns, and each of them
						// takes the next index in turn.
						if (name is TypeMappingList) {
							foreach (object subName in ((TypeMappingList)name)) {
								AddColumn((string)subName, index++);
							}
						}
						else {
							AddColumn((string)name, index++);
						}
					}
				}
			}
			else {
                // Only the first row produces metadata. After it, the dummy row is also turned
                // off, so OnStart pushes one only when a single row was seen.
                generatesMetadata = false;
				pushDummy = false;
			}

			// This runs only when FillMissingRows is set. Cells beyond the width of the first row
			// get names from MissingValue and keep their own positions as indexes.
			if ((columnIndexes.d() <= rowData.Ok().Count) && this.FillMissingRows) {
				for (int missing = columnIndexes.d(); missing <= rowData.Ok().Count; missing++) {
                    AddColumn(MissingValue(missing), missing);
				}
			}

            // The same map instance is handed to every row.
            rowData.ND(columnIndexes);
        }


        protected internal virtual string MissingValue(int idx) {
            string retVal = null;
            return retVal;
        }

        private void AddColumn(string t, int index) {
            int count;
            string uniqueName;

            // Names are lower-cased unless respectcase is set. Counts are always keyed by the
            // lower-case form, so duplicates are found without regard to case either way.
            if (!respectCase) {
                t = t.ToLower();
            }

            // Worked example: for the names id, id, id the columns become id, id1 and id2. The
            // generated name is counted too, so a later literal id1 gets count 2 and becomes id12
            // instead of colliding.
            if (nameCounts.ContainsKey(t.ToLower())) {
                count = (int)nameCounts.Y(t.ToLower());
                uniqueName = MakeUniqueName(t, count);
                columnIndexes.U(uniqueName, index);
                nameCounts.U(t.ToLower(), count + 1);
                // The generated name is registered at the new count, which is why a repeat of it
                // picks up a suffix of its own.
                nameCounts.U(uniqueName.ToLower(), count + 1);
            }
            else {
                columnIndexes.U(t, index);
                nameCounts.U(t.ToLower(), 1);
            }
        }

        /// <summary>
        /// The number is appended with no separator, for example "name" and 3 give "name3".
        /// </summary>
        private string MakeUniqueName(string baseName, int appendage) {
            string innerVar0;
            innerVar0 = baseName + appendage;
            return innerVar0;
        }

        protected internal virtual string UnnamedColumnName(int index) {
            string retVal = "";
            return retVal;
        }


        /// <summary>
        /// Determines whether or not the transform considers the script to:
        /// Directly return rows from functionality span, oriented to multiple
        /// rows of data.
        /// </summary>
        /// <returns></returns>
        public override bool ShouldContinue() {
            bool innerVar1;
            innerVar1 = headerRow;
            return innerVar1;
        }

        /// <summary>
        /// Determines whether or not the transform considers the script to:
        /// Directly return metadata from functionality span, oriented to multiple
        /// rows of data.
        /// </summary>
        /// <returns></returns>
        public override bool IncludesHidden() {
            bool innerVar1;
            innerVar1 = generatesMetadata;
            return innerVar1;
        }

        /// <summary>
        /// Returns whether this transform generates metadata.
        /// </summary>
        /// <returns></returns>
        public override bool IncludesDeleted() {
            bool innerVar1;
            innerVar1 = generatesMetadata;
            return innerVar1;
        }

        /// <summary>
        /// Performs the work of the transform in final cleanup step.
        /// </summary>
        /// <param name="config">The list of properties for this transform.</param>
        public override void OnStart(RequestContext config) {
            TypeMappingList dummyRow;
            int count = 0;

            // The dummy row holds one "a" for each mapped entry, and that count includes the
            // rows@next entry.
            if (pushDummy) {
                dummyRow = new TypeMappingList();
                count = 0;
                while (count < columnIndexes.Count) {
                    dummyRow.Add("a");
                    count++;
                }
                config.OV().NR(dummyRow);
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1004", Justification="The pluggability model is expected to enable form editors for transforms.")] 
    internal class ColumnNameCollector : RecordProcessor {
        RecordList2<string> columnNames = new RecordList2<string>();
        string tableName;

        /// <summary>
        /// Reads configuration information from a transform property collection.
        /// </summary>
        /// <param name="config">The list of properties for this transform.</param>
        public override void OnInitialize(RequestContext config) {
            tableName = config.La("tablename");
            ConnectionSettings5[] columns = ConnectionHelper.ListColumns(config, tableName);
            foreach (ConnectionSettings5 column in columns) {
                // Only columns whose iscurrency property reads as true are collected for cleaning.
                if (StringUtil.tX(column.ResolveName("iscurrency"), false)) {
                    columnNames.Add(column.GetPassword());
                }
            }
        }

        /// <summary>
        /// Performs the work of the transform.
        /// </summary>
        /// <param name="rowData">The information about the rows returned
        /// from the script.</param>
        public override void ProcessRecord(AttributeCollection2 rowData) {
            string columnName, value;
            ItemEnumerator<string> enumerator = columnNames.CreateEnumerator();

            try {
                while (enumerator.MoveNext()) {
                    columnName = enumerator.Current;
                    value = rowData.Lf(columnName);
                    // Null or empty values are left as they are, and only non-empty values are
                    // rewritten.
                    if (!StringUtil.vO(value)) {
                        rowData.XP(columnName, StringUtil.Sp(rowData.Lf(columnName)));
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1004", Justification="The pluggability model is expected to enable form editors for transforms.")] 
    internal class TableColumnSelector : RecordProcessor {
        RecordList2<string> percentColumns = new RecordList2<string>();

        /// <summary>
        /// Reads configuration information from a transform property collection.
        /// </summary>
        /// <param name="config">The list of properties for this transform.</param>
        public override void OnInitialize(RequestContext config) {
            ConnectionSettings5[] columns = ConnectionHelper.ListColumns(config, config.La("tablename"));
            int typeCode;
            foreach (ConnectionSettings5 column in columns) {
                typeCode = column.GetPort();
                // Only columns with type code 7, 8 or 15 have percent signs stripped.
                if (((typeCode == 7) || (typeCode == 8)) || (typeCode == 15)) {
                    percentColumns.Add(column.GetPassword());
                }
            }
        }

        /// <summary>
        /// Performs the work of the transform.
        /// </summary>
        /// <param name="rowData">The information about the rows returned
        /// from the script.</param>
        public override void ProcessRecord(AttributeCollection2 rowData) {
            string value, columnName;
            ItemEnumerator<string> enumerator = percentColumns.CreateEnumerator();

            try {
                while (enumerator.MoveNext()) {
                    columnName = enumerator.Current;
                    value = rowData.Lf(columnName);
                    if (!StringUtil.vO(value)) {
                        // Every "%" is removed, not just a trailing one. For example "12.5%"
                        // becomes "12.5".
                        rowData.XP(columnName, StringUtil.ty(value, "%", ""));
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCouplingRule", Justification="This routine requires careful generation of the column metadata.")] 
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1004", Justification="The pluggability model is expected to enable form editors for transforms.")] 
    internal class ColumnMetadataWriter : RecordProcessor {
        bool orderByOrdinal;
        ConfigCache typeCache;
        ConnectionProperties<int, string> namesByOrdinal;
        int rowScanDepth;
        int rowCount;
        string tableName;
        protected internal string PrimaryKeyName;
        bool useSimpleNames;
        string typeDetectionScheme;
        ConnectionProperties<string, int> ordinalsByName;
        RecordList2<string> usedNames = new RecordList2<string>();

        /// <summary>
        /// Initialize a new instance of the ColumnMetadataWriter class.
        /// </summary>
        public ColumnMetadataWriter()
            : base(false, true) {
        }

        /// <summary>
        /// Reads configuration information from a transform property collection.
        /// </summary>
        /// <param name="config">The list of properties for this transform.</param>
        public override void OnInitialize(RequestContext config) {
            Options options = new Options();
            options.Strict = StringUtil.tX(config.La("PercentageToDecimal"), false);
            string locale = config.La("culture");
            if (!StringUtil.vO(locale)) {
                options.Separator = locale;
            }
            IDatabase connection = (IDatabase)config.Lk("connection");
            string PreferredDateFormats = connection.GetConnectionOption("PreferredDateFormats");
            if (!StringUtil.vO(PreferredDateFormats)) {
                options.ExcludedNames = StringUtil.UQ(PreferredDateFormats, true);
            }
            this.typeCache = new ConfigCache(options);
            // By default 100 rows are sampled for type detection. A value of -1 turns sampling off
            // as a limit and scans every row.
            this.rowScanDepth = StringUtil.tk(config.La("RowScanDepth"), 100);
            this.rowCount = 0;
            this.tableName = config.La("TableName");
            this.useSimpleNames = StringUtil.tX(config.La("UseSimpleNames"), false);
            this.PrimaryKeyName = StringUtil.tQ(config.La("PrimaryKey"), "");
            this.typeDetectionScheme = config.La("TypeDetectionScheme");
            this.namesByOrdinal = new ConnectionProperties<int, string>();
            this.ordinalsByName = new ConnectionProperties<string, int>();
        }

        /// <summary>
        /// Performs the work of the transform.
        /// </summary>
        /// <param name="rowData">The information about the rows returned
        /// from the script.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override void OnRecord(AttributeCollection2 rowData) {
            // Rows are counted here, before ShouldContinue checks the depth.
            this.rowCount++;
        }

        /// <summary>
        /// Performs the work of the transform.
        /// </summary>
        /// <param name="rowData">The information about the rows returned
        /// from the script.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override void ProcessRecord(AttributeCollection2 rowData) {
            string columnName;
            int ordinal;

            string[] names = rowData.Ot();
            for (int i = 0; i < names.Length; i++) {
                columnName = names[i];
                // Only names that have an entry in the row's index map and are not blank are
                // sampled. This keeps the two ordinal maps in step with the type cache.
                if (rowData.OM().ContainsKey(columnName) && (!StringUtil.vO(columnName))) {
                    ordinal = (int)rowData.OM()[columnName];
                    this.ordinalsByName.I(columnName, ordinal);
                    this.namesByOrdinal.I(ordinal, columnName);
                    this.typeCache.Resolve(columnName, rowData.Lf(columnName));
                }
            }
        }

        /// <summary>
        /// Determines whether or not the transform considers the script to:
        /// Directly return rows from functionality span, oriented to multiple
        /// rows of data.
        /// </summary>
        /// <returns></returns>
        public override bool ShouldContinue() {
            bool retVal;
            // With a depth of 100, this stays true through the 100th counted row and becomes false
            // at the 101st.
            retVal = (this.rowCount <= this.rowScanDepth) || (this.rowScanDepth == -1);
            return retVal;
        }

        /// <summary>
        /// Performs the work of the transform in final cleanup step.
        /// </summary>
        /// <param name="config">The list of properties for this transform.</param>
        public override void OnStart(RequestContext config) {
            TypeDetector detector;
            string columnName;

            // A row still held by the context is sampled before anything is written, so its values
            // also shape the detected types.
            if (config.OV().Ok().Count > 0) {
                ProcessRecord(config.OV());
            }

            // The primary key is written first, always at ordinal 1. If no row ever held it, it is
            // typed as string.
            if (!StringUtil.vO(this.PrimaryKeyName)) {
                detector = this.typeCache.GetEntries().j(this.PrimaryKeyName);
                if (null == detector) {
                    detector = new TypeDetector(this.PrimaryKeyName);
                    detector.SetTypeByName("string");
                }
                WriteColumn(config, detector, 1);
            }

            if (this.orderByOrdinal) {
                for (int ordinal = 0; ordinal < this.namesByOrdinal.F(); ordinal++) {
                    columnName = this.namesByOrdinal.j(ordinal);
                    // The rows@next placeholder and the key column, which was already written, are
                    // skipped. Gaps in the ordinals are skipped through the null check.
                    if ((!StringUtil.tA(columnName, "rows@next")) && !StringUtil.tA(columnName, PrimaryKeyName) && (columnName != null)) {
                        WriteColumn(config, this.typeCache.GetEntries().j(columnName), ordinal);
                    }
                }
            }
            else {
                // When ordinal order is not used, columns are written in the order of the names
                // taken from the type cache, each with the ordinal it was first seen at.
                string[] names = StringUtil.Id(this.typeCache.GetNames().B());
                foreach (string name in names) {
                    if ((!StringUtil.tA(name, "rows@next")) && !StringUtil.tA(name, PrimaryKeyName)) {
                        WriteColumn(config, this.typeCache.GetEntries().j(name), this.ordinalsByName.j(name));
                    }
                }
            }
        }

        private void WriteColumn(RequestContext context, TypeDetector detector, Int32 ordinal) {
            WriteColumnMetadata(context, detector, ordinal, true);
        }

        protected internal virtual void WriteColumnMetadata(RequestContext context, TypeDetector detector, Int32 ordinal, Boolean commit) {
            context.OV().Nu(null);
            string typeName;
            // A detection scheme of "none" forces every column to string, whatever was sampled.
            typeName = StringUtil.tA(this.typeDetectionScheme, "none") ? "string" : detector.GetTypeName();
            // Simple names are made unique against the names already used by earlier columns in
            // this writer.
            string columnName = this.useSimpleNames ? StringUtil.o((IList<string>)this.usedNames, StringUtil.vf(detector.GetSourceText()), true) : detector.GetSourceText();
            if (StringUtil.tA(columnName, this.PrimaryKeyName)) {
                context.hS("ColumnName", columnName);
                // The key column is always reported at ordinal 1, whatever ordinal the caller
                // passed.
                ordinal = 1;
                context.hS("IsKey", "true");
            }
            else {
                context.hS("IsKey", "false");
            }
            context.hS("Ordinal", ordinal.ToString());
            context.hS("other:Ordinal", ordinal.ToString());
            context.hS("ColumnName", columnName);
            context.hS("TableName", this.tableName);
            context.hS("other:internalname", detector.GetSourceText());
            // An undetermined type falls back to string. Currency is reported as decimal and
            // flagged with other:iscurrency.
            if (StringSlicer.I(typeName, "unknown")) {
                typeName = "string";
            }
            else if (StringSlicer.I(typeName, "currency")) {
                typeName = "decimal";
                context.hS("other:iscurrency", "true");
            }
            context.hS("DataTypeName", typeName);
            context.hS("IsReadOnly", "false");
            context.hS("Description", "autogenerated.");
            if (commit) {
                context.Oh();
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1004", Justification="The pluggability model is expected to enable form editors for transforms.")] 
    internal class EmptyRowGate : RecordProcessor {
        /// <summary>
        /// Initialize a new instance of the EmptyRowGate class.
        /// </summary>
        public EmptyRowGate()
            : base(true, true) {
        }

        protected internal bool SawEmptyRow = false;
        protected internal bool ShowEmptyRows = false;

        /// <summary>
        /// Reads configuration information from a transform property collection.
        /// </summary>
        /// <param name="config">The list of properties for this transform.</param>
        public override void OnInitialize(RequestContext config) {
            this.ShowEmptyRows = StringUtil.tX(config.La("showemptyrows"), false);
        }

        /// <summary>
        /// Performs the work of the transform.
        /// </summary>
        /// <param name="rowData">The information about the rows returned
        /// from the script.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override void OnRecord(AttributeCollection2 rowData) {
            // A row counts as empty only when it has no column names at all.
            this.SawEmptyRow = 0 == rowData.Ot().Length;
        }

        /// <summary>
        /// Performs the work of the transform.
        /// </summary>
        /// <param name="rowData">The information about the rows returned
        /// from the script.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override void ProcessRecord(AttributeCollection2 rowData) {
        }

        /// <summary>
        /// Determines whether or not the transform considers the script to:
        /// Directly return rows from functionality span, oriented to multiple
        /// rows of data.
        /// </summary>
        /// <returns></returns>
        public override bool ShouldContinue() {
            bool retVal;
            // This is true for an empty row unless showemptyrows is set.
            retVal = this.SawEmptyRow && !(this.ShowEmptyRows);
            return retVal;
        }

        /// <summary>
        /// Determines whether or not the transform considers the script to:
        /// Directly return metadata from functionality span, oriented to multiple
        /// rows of data.
        /// </summary>
        /// <returns></returns>
        public override bool IncludesHidden() {
            // This has the same value as ShouldContinue, so an empty row is reported the same way
            // in both places.
            bool result;
            result = this.ShouldContinue();
            return result;
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCouplingRule", Justification="The transform requires detailed work to implement its function.")] 
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1004", Justification="The pluggability model is expected to enable form editors for transforms.")] 
    internal class PagingNavigator : RecordProcessor {
        string lastKey;
        string keyAttribute;
        string urlParameter;
        int pageSize;
        int rowIndex;
        bool isSingleRow;

        private static string PageSizeSetting = "transform:pageSize";

        /// <summary>
        /// Reads configuration information from a transform property collection.
        /// </summary>
        /// <param name="config">The list of properties for this transform.</param>
        public override void OnInitialize(RequestContext config) {
            this.keyAttribute = StringUtil.tQ(config.La("KeyAttr"), "Id");
            this.urlParameter = config.La("UrlParam");
            this.rowIndex = 0;
            this.pageSize = StringUtil.tk(config.La(PageSizeSetting), -1);
            // A single-row request starts with no further pages.
            this.isSingleRow = StringUtil.tX(config.La("isSingleRow"), false);
            this.HasMorePages = !this.isSingleRow;
        }

        /// <summary>
        /// Performs the work of the transform.
        /// </summary>
        /// <param name="rowData">The information about the rows returned
        /// from the script.</param>
        public override void OnRecord(AttributeCollection2 rowData) {
            // This becomes true once the running row count reaches the page size. For example,
            // with a page size of 50 it is false for rows 1 to 49 and true from row 50 on. With
            // the default of -1 it is true from the first row, unless a single row was requested.
            this.HasMorePages = (++this.rowIndex) >= this.pageSize && !this.isSingleRow;
        }

        /// <summary>
        /// Performs the work of the transform.
        /// </summary>
        /// <param name="rowData">The information about the rows returned
        /// from the script.</param>
        public override void ProcessRecord(AttributeCollection2 rowData) {
            // Only the key of the last processed row is kept, and it becomes the starting point of
            // the next page.
            this.lastKey = rowData.Lf(keyAttribute);
        }

        /// <summary>
        /// Performs the work of the transform in final cleanup step.
        /// </summary>
        /// <param name="config">The list of properties for this transform.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override void OnStart(RequestContext config) {
            string url, parameter, nextUrl;
            int position;

            url = config.La("url");
            // No next-page request is made unless at least one row supplied a key.
            if (!StringUtil.vO(this.lastKey)) {
                parameter = "&" + urlParameter + "=";
                position = url.IndexOf(parameter);
                nextUrl = "";
                // When the parameter is already present, the URL is cut just after its "=" and the
                // new key is appended. For example "u?q=1&after=10" with key 20 gives
                // "u?q=1&after=20".
                if (position > 0) {
                    nextUrl = StringSlicer.g(url, 0, position + parameter.Length) + this.lastKey;
                }
                else {
                    // When the parameter is absent, it is appended with a leading "&". This
                    // assumes the URL already has a query part.
                    nextUrl = url + parameter + this.lastKey;
                }
                (((IRowSource)config.Lk("pageprovider"))).ek(nextUrl);
            }
        }

        /// <summary>
        /// Determines whether or not the transform considers the script to:
        /// Directly return rows from functionality span, oriented to multiple
        /// rows of data.
        /// </summary>
        /// <returns></returns>
        public override bool ShouldContinue() {
            bool retVal;
            retVal = HasMorePages && this.rowIndex > 0;
            return retVal;
        }

        internal bool HasMorePages = true;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1004", Justification="The pluggability model is expected to enable form editors for transforms.")] 
    internal class OutputNameFormatter : RecordProcessor {
        ResultList<string> dateColumns = new ResultList<string>();

        /// <summary>
        /// Reads configuration information from a transform property collection.
        /// </summary>
        /// <param name="config">The list of properties for this transform.</param>
        public override void OnInitialize(RequestContext config) {
            ConnectionSettings5[] columns = ConnectionHelper.GetTable(config, config.La("query:table")).ToArray();
            foreach (ConnectionSettings5 column in columns) {
                string columnName = column.GetPassword();
                // Columns with type code 6 are matched by their lower-cased output name, or by
                // their own name when no output name is set.
                if (column.GetPort() == 6) {
                    dateColumns.Add(StringUtil.vO(column.ResolveName("other:OutputName")) ? columnName.ToLower() : column.ResolveName("other:OutputName").ToLower());
                }
            }
        }

        /// <summary>
        /// Performs the work of the transform.
        /// </summary>
        /// <param name="rowData">The information about the rows returned
        /// from the script.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercaseRule", Justification = "The required behavior is to get the string converted to lower case.")]
        public override void ProcessRecord(AttributeCollection2 rowData) {
            string columnName, value;
            long ticks;
            DateTimeParser date;

            foreach (string name in dateColumns) {
                columnName = name;
                value = rowData.Lf(columnName);
                if (!StringUtil.vO(value)) {
                    // long.Parse throws on non-numeric text, so these columns must hold integer
                    // timestamps.
                    ticks = long.Parse(value);
                    date = DateTimeParser.I(ticks, true);
                    value = date.ToString();
                }
                // The value is written back even when it is empty, which leaves null or empty
                // values as they were.
                rowData.XP(columnName, value);
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1004", Justification="The pluggability model is expected to enable form editors for transforms.")] 
    internal class SourceTableWriter : RecordProcessor {
        bool alwaysContinue = false;
        protected internal ColumnInfoCollection SourceTable;
        protected internal string TableNameSetting;
        protected internal bool IsWritten = false;

        /// <summary>
        /// Reads configuration information from a transform property collection.
        /// </summary>
        /// <param name="config">The list of properties for this transform.</param>
        public override void OnInitialize(RequestContext config) {
            this.TableNameSetting = config.La("transform:tableName");
            this.SourceTable = ConnectionHelper.GetTableFromConnection((ConnectionContext)config.Lk("connection"), this.TableNameSetting);
        }

        /// <summary>
        /// Performs the work of the transform.
        /// </summary>
        /// <param name="rowData">The information about the rows returned
        /// from the script.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override void ProcessRecord(AttributeCollection2 rowData) {
            // Row keys are mapped back to the table's internal column names.
            ConnectionHelper.NormalizeColumnNames((CookieJar)rowData.OM(), this.SourceTable, "other:internalname");
            // After the first row is handled, ShouldContinue returns false unless alwaysContinue
            // is set.
            this.IsWritten = true;
        }

        /// <summary>
        /// Determines whether or not the transform considers the script to:
        /// Directly return rows from functionality span, oriented to multiple
        /// rows of data.
        /// </summary>
        /// <returns></returns>
        public override bool ShouldContinue() {
            if (this.alwaysContinue) {
                return true;
            }

            return !(this.IsWritten);
        }
    }
}
