/*
 * Builds the column list for a worksheet-backed table. Hu finds the table's drive, workbook and
 * sheet, asks for the sheet's used range, and then fetches one response whose rows come as four
 * equal sections. The section order depends on fwg. One of the Read* methods turns those rows into
 * column entries. WriteColumns then emits a synthetic "Id" key column followed by one row per
 * column. Fields carry state between the steps: GetUsedRangeLastColumn fills fwd, fwe, fwf and
 * firstColumn, FindHeaderRow and SkipEmptyRows advance headerRow and fwc, and ReadSheetSize caches
 * columnCount and rowCount.
 */
namespace fx220U
{
    internal class DjN : Djy, aii
    {
        private string schemaName;

        /// <summary>
        /// Runs the whole schema pass, and the steps must keep this order. X is assigned from the
        /// "header" entry before GetUsedRangeLastColumn, which reads it. The fields that method
        /// fills are then read while the request URL is built and again in WriteKeyColumn.
        /// </summary>
        public void Hu(Cwv context)
        {
            this.w(context);
            this.g();
            // FindHeaderRow and SkipEmptyRows add 1 to fwc for each row they skip, so fwc is
            // cleared before any reading starts.
            this.fwc = 0;
            aii handler;
            CBw columns = new CBw();
            // Table metadata for fwa. Its "other:SheetId" and "other:WorkbookId" attributes locate
            // the worksheet, and its "DriveId" attribute feeds the base URL.
            sBs tableInfo = afQ.x(context, this.fwa, true);
            this.A(tableInfo);
            this.schemaName = tableInfo.f();
            string sheetId = tableInfo.jv("other:SheetId");
            string workbookId = tableInfo.jv("other:WorkbookId");

            // No worksheet URL can be built without a workbook id, so the call stops with a 500
            // error naming the table in fwa.
            if (aEk.FU(workbookId)) {
                string code = "500";
                string message = "A worksheet could not be found that matches the definition of the define table [{0}]";
                object[] args = new object[1];
                args[0] = this.fwa;
                throw DTv.g(code, message, args);
            }
            // Base URL for the workbook's worksheets. The sheet id, followed by a range or
            // usedRange segment, is appended to it later.
            string worksheetsUrl = this.O(tableInfo.jv("DriveId")) + "/items/" + workbookId + "/workbook/worksheets/";
            bool useSimpleNames = aEk.Wl(fvw.FW("UseSimpleNames"), false);
            string culture = fvs.Gb("culture");
            this.X = aEk.Wl(fvs.Gb("header"), true);
            int headerRows = 0;
            int rowScanDepth = 0;

            // The ColumnFormat and None layouts request four repeat sections in the order text,
            // numberFormat, valueTypes, formulas. With X set the requested range is 100 rows deep,
            // otherwise 1.
            if (aEk.Wx("ColumnFormat", this.fwg) || aEk.Wx("None", this.fwg)) {
                fvs.aY("repeatelementxpath", "/json/text[i]", 0);
                fvs.aY("repeatelementxpath", "/json/numberFormat[i]", 1);
                fvs.aY("repeatelementxpath", "/json/valueTypes[i]", 2);
                fvs.aY("repeatelementxpath", "/json/formulas[i]", 3);

                if (this.X) {
                    headerRows = 100;
                } else {
                    headerRows = 1;
                }
            } else if (aEk.Wx("RowScan", this.fwg)) {
                rowScanDepth = aEk.WG(fvs.Gb("RowScanDepth"), 0);
                fvs.aY("repeatelementxpath", "/json/values[i]", 0);
                fvs.aY("repeatelementxpath", "/json/numberFormat[i]", 1);
                fvs.aY("repeatelementxpath", "/json/text[i]", 2);
                fvs.aY("repeatelementxpath", "/json/formulas[i]", 3);

                if (rowScanDepth > 0) {
                    headerRows = rowScanDepth;
                }
            }
            // Each elementpath#/elementname# pair links a JSON field to a result name:
            // columnCount, rowCount and rowIndex go to rss:colcount, rss:rowcount and
            // rss:rowindex, which ReadSheetSize reads from the first row.
            fvs.mu("elementpath#", "json/columnCount");
            fvs.mu("elementname#", "rss:colcount");
            fvs.mu("elementpath#", "json/rowCount");
            fvs.mu("elementname#", "rss:rowcount");
            fvs.mu("elementpath#", "json/rowIndex");
            fvs.mu("elementname#", "rss:rowindex");
            fvs.mu("useIndexParentNodes", "true");
            fvs.mu("requesttype", "GET");
            fvs.mu("pushprefix", "excel");
            fvs.mu("pushRepeatElementName", "true");
            h(fvs, tableInfo);
            // Must come after X is assigned and before the range is built. It reads X, fills fwd,
            // fwe, fwf and firstColumn, and returns the last column used in the range address
            // below.
            string lastColumn = this.GetUsedRangeLastColumn(worksheetsUrl, sheetId);

            if (this.X) {
                // With X set, the sheet is fetched through a Range(address=...) segment. Example:
                // last column F with RowScanDepth 50 gives Range(address='A1:F50'). Without a
                // RowScan depth and with headerRows 100, it gives Range(address='A1:F100').
                string rangePath = "";

                if (rowScanDepth > 0 && aEk.Wx("RowScan", this.fwg)) {
                    if (fvy == null) {
                        object prefix = rangePath;
                        object[] parts = new object[5];
                        parts[0] = prefix;
                        parts[1] = "Range(address='A1:";
                        parts[2] = lastColumn;
                        parts[3] = rowScanDepth;
                        parts[4] = "')";
                        rangePath = string.Concat(parts);
                    } else {
                        // With a range in fvy, the RowScan depth is added through fvy.U before
                        // fvy.B() supplies the address, and that change stays on fvy.
                        fvy.U(fvy.S() + rowScanDepth);
                        rangePath = rangePath + fvy.B();
                    }
                } else if (this.e && fvy != null) {
                    rangePath = rangePath + fvy.B();
                } else {
                    object prefix = rangePath;
                    object[] parts = new object[5];
                    parts[0] = prefix;
                    parts[1] = "Range(address='A1:";
                    parts[2] = lastColumn;
                    parts[3] = headerRows;
                    parts[4] = "')";
                    rangePath = string.Concat(parts);
                }
                string url = worksheetsUrl + sheetId + "/" + rangePath;
                fvs.mu("url", url);
                handler = new DTx();
            } else {
                // Without X the rows are read by DTT rather than DTx. When there is no fvy,
                // headerRows is passed as "maxrow".
                if (fvy == null) {
                    fvs.mu("maxrow", aEk.Fg(headerRows));
                } else if (this.e) {
                    int savedRow = fvy.S();
                    int savedColumn = fvy.P();
                    fvy.I(this.fwd);
                    fvy.E(0);
                    fvs.mu("range", fvy.g());
                    fvy.I(savedRow);
                    fvy.E(savedColumn);
                } else if (rowScanDepth > 0 && aEk.Wx("RowScan", this.fwg) || aEk.Wx("ColumnFormat", this.fwg)) {
                    fvs.mu("range", fvy.g());
                }
                fvs.mu("url", worksheetsUrl);

                // Every layout except RowScan passes fwd, the row computed in
                // GetUsedRangeLastColumn, as the start row number.
                if (!aEk.Wx("RowScan", this.fwg)) {
                    fvs.mu("OTHER:STARTROWNUMBER", string.Concat((object)this.fwd));
                }
                fvs.mu("lastColumn", lastColumn);
                fvs.mu("isListColumns", "true");
                fvs.mu("sheetname", sheetId);
                handler = new DTT();
            }
            // rows holds the four sections back to back, and the layout in fwg picks the reader. A
            // fwg matching none of the three names leaves columns empty, so only the key column is
            // written.
            CQf[] rows = fvt.Fr(handler, fvs);

            if (aEk.Wx("ColumnFormat", this.fwg)) {
                this.ReadFormattedColumns(rows, columns);
            } else if (aEk.Wx("RowScan", this.fwg)) {
                Cyw<string, int> sections = this.GetSectionOffsets(rows);
                // This is the distance from the section named by Djy.M(fwh) to the formulas
                // section. Adding it to a row index in the first section reaches the same sheet
                // row's formula. Example: sections start at 0, 25, 50 and 75, the first is named
                // by Djy.M(fwh) and formulas is last, so the offset is 75.
                int formulaOffset = sections.L("formulas") - sections.L(Djy.M(this.fwh));

                if (this.X) {
                    this.ReadHeaderColumns(rows, columns, sections);
                } else {
                    this.ReadColumnKeys(rows, columns, sections);
                }
                this.InferColumnTypes(culture, this.fwg, rowScanDepth, rows, columns, formulaOffset);
            } else if (aEk.Wx("None", this.fwg)) {
                this.ReadTextColumns(rows, columns);
            }
            this.WriteColumns(useSimpleNames, columns);
        }

        /// <summary>
        /// Sends a separate DTx request, built from fvs through aEk.IR, for the sheet's usedRange
        /// address. Element 1 of aEk.Ma applied with "!" is then parsed into a DTG.
        /// </summary>
        private string GetUsedRangeLastColumn(string worksheetsUrl, string sheetId)
        {
            CQf request = fvt.lt();
            aEk.IR(fvs, request, false);
            request.mu("url", worksheetsUrl + sheetId + "/usedRange/address");
            request.aY("repeatelementxpath", "/json", 0);
            CQf[] results = fvt.Fr((aii)new DTx(), request);
            string address = results[0].Gb("excel:value");
            string rangeAddress = aEk.Ma(address, "!")[1];
            DTG range = new DTG(rangeAddress);
            string lastColumn;

            // Fallbacks keep the later range math usable: fwe becomes 100 when range.n() is not
            // positive, and fwf becomes "C" when range.U() is null.
            if (range.n() > 0) {
                this.fwe = range.n();
            } else {
                this.fwe = 100;
            }

            if (range.U() != null) {
                this.fwf = range.U();
            } else {
                this.fwf = "C";
            }
            this.firstColumn = range.P();

            // fwd is range.S() + 1 when X is set and range.S() otherwise. Example: range.S() of 3
            // gives fwd 4 with X and 3 without.
            if (this.X) {
                this.fwd = range.S() + 1;
            } else {
                this.fwd = range.S();
            }
            lastColumn = this.fwf;
            return lastColumn;
        }

        /// <summary>
        /// Every column from this reader is typed "string" with format "text". With X, names come
        /// from the header row's "excel:_" cells, and an empty cell is named by GetColumnLetter.
        /// Without X, the first row's "excel:*" keys become the names.
        /// </summary>
        private void ReadTextColumns(CQf[] rows, CBw columns)
        {
            this.ReadSheetSize(rows);
            int count;
            int i;
            string name;
            int first;
            string[] keys;

            if (this.X) {
                this.FindHeaderRow(rows, this.GetSectionOffsets(rows));
                count = rows[this.headerRow].Gj("excel:_");

                for (i = 0; i < count; ++i) {
                    name = rows[this.headerRow].FZ("excel:_", i);

                    if (aEk.FU(name)) {
                        name = this.GetColumnLetter(i);
                    }
                    columns.Add((object)new Djy.ec(name, "string", "text"));
                }
            } else {
                first = 0;
                keys = rows[first].Ge("excel:*");
                // StringLengthComparer sorts shorter keys first, so "excel:b" precedes "excel:aa"
                // and column keys follow spreadsheet column order rather than plain text order.
                aEk.MR(keys, new StringLengthComparer());
                i = 0;

                while (i < keys.Length) {
                    string key = keys[i];
                    // "excel:" is six characters, so after ToUpper the key "excel:ab" yields "AB".
                    // The "excel:_" key yields "_" and is skipped.
                    name = key.ToUpper().Substring(6);

                    if (!"_".Equals(name)) {
                        columns.Add((object)new Djy.ec(name, "string", "text"));
                    }
                    ++i;
                }
            }
        }

        /// <summary>
        /// With X, the header row is found in the text section. For each column, the cell at offset
        /// fwc inside the valueTypes, formulas and numberFormat sections gives its value type,
        /// formula and number format, so skipped header rows are skipped in all four sections
        /// alike.
        /// </summary>
        private void ReadFormattedColumns(CQf[] rows, CBw columns)
        {
            this.ReadSheetSize(rows);
            int i;
            string name;
            string dataType;

            if (this.X) {
                Cyw<string, int> sections = this.GetSectionOffsets(rows);
                this.FindHeaderRow(rows, sections);
                int count = rows[this.headerRow].Gj("excel:_");
                string[] names = new string[count];
                string[] valueTypes = new string[count];
                string[] formulas = new string[count];
                string[] numberFormats = new string[count];
                i = 0;

                while (i < count) {
                    name = rows[this.headerRow].FZ("excel:_", i);

                    if (aEk.FU(name)) {
                        // When e is set, the index is shifted by firstColumn, the value range.P()
                        // gave in GetUsedRangeLastColumn.
                        if (this.e) {
                            name = this.GetColumnLetter(i + this.firstColumn);
                        } else {
                            name = this.GetColumnLetter(i);
                        }
                    }
                    names[i] = name;
                    valueTypes[i] = rows[sections.L("valueTypes") + this.fwc].FZ("excel:_", i);
                    formulas[i] = rows[sections.L("formulas") + this.fwc].FZ("excel:_", i);
                    numberFormats[i] = rows[sections.L("numberFormat") + this.fwc].FZ("excel:_", i);
                    ++i;
                }
                i = 0;

                while (i < names.Length) {
                    string numberFormat = numberFormats[i];
                    string valueType = valueTypes[i];
                    name = names[i];

                    // Columns before firstColumn - 1 get the "@" type and format; for example,
                    // firstColumn 3 covers indices 0 and 1. For other columns, a formula starting
                    // with "=" while F is set gets DjU.B("@"). A "General" format falls back to
                    // the value type: Double gives decimal, Boolean gives boolean, anything else
                    // string. Any other format goes through DjU.B.
                    if (i < this.firstColumn - 1) {
                        columns.Add((object)new Djy.ec(name, DjU.B("@"), "@"));
                    } else {
                        if (formulas[i].StartsWith("=") && this.F) {
                            dataType = DjU.B("@");
                        } else if (aEk.Wx(numberFormat, "General")) {
                            if (aEk.Wx(valueType, "Double")) {
                                dataType = "decimal";
                            } else if (aEk.Wx(valueType, "Boolean")) {
                                dataType = "boolean";
                            } else {
                                dataType = "string";
                            }
                        } else {
                            dataType = DjU.B(numberFormat);
                        }
                        columns.Add((object)new Djy.ec(name, dataType, numberFormat));
                    }
                    ++i;
                }
            } else {
                // Without X, cells are looked up by key "excel:" plus DTG.f(i) in lower case. Row
                // 2 is read for formulas, row 0 for number formats and row 3 for value types, and
                // keys are taken from row 2.
                int formulaRow = 2;
                int formatRow = 0;
                int valueTypeRow = 3;
                string[] keys = rows[formulaRow].Ge("excel:*");
                aEk.MR(keys, new StringLengthComparer());
                i = 0;

                while (i < keys.Length) {
                    string key = keys[i];
                    name = key.ToUpper().Substring(6);

                    if (!"_".Equals(name)) {
                        if (i < this.firstColumn - 1) {
                            columns.Add((object)new Djy.ec(name, DjU.B("@"), "@"));
                        } else {
                            string cellKey = "excel:" + DTG.f(i).ToLower();

                            // A formula cell while F is set is typed "string". Otherwise a
                            // "String" value type gives "@", and any other cell is typed by DjU.B
                            // from its number format, which is also stored as the column format.
                            if (aEk.D(rows[formulaRow].Gb(cellKey), "=", true) && this.F) {
                                dataType = "string";
                            } else {
                                dataType = aEk.Wx(rows[valueTypeRow].Gb(cellKey), "String") ? "@" : DjU.B(rows[formatRow].Gb(cellKey));
                            }
                            columns.Add((object)new Djy.ec(name, dataType, rows[formatRow].Gb(cellKey)));
                        }
                    }
                    ++i;
                }
            }
        }

        /// <summary>
        /// Treats the response as four equal blocks and records where each starts, under that
        /// block's repeatElementName. Example: 40 rows give offsets 0, 10, 20 and 30. With fewer
        /// than 4 rows, every offset is 0.
        /// </summary>
        private Cyw<string, int> GetSectionOffsets(CQf[] rows)
        {
            int first = 0;
            int second = rows.Length / 4;
            int third = second * 2;
            int fourth = second * 3;
            string firstName = rows[first].Gb("json:repeatElementName");
            string secondName = rows[second].Gb("json:repeatElementName");
            string thirdName = rows[third].Gb("json:repeatElementName");
            string fourthName = rows[fourth].Gb("json:repeatElementName");
            Cyw<string, int> offsets = new Cyw<string, int>();
            offsets.J(firstName, first);
            offsets.J(secondName, second);
            offsets.J(thirdName, third);
            offsets.J(fourthName, fourth);
            Cyw<string, int> result = offsets;
            return result;
        }

        /// <summary>
        /// RowScan reader with X set. It moves headerRow into the section named by Djy.M(fwh),
        /// steps past rows for which Mj holds (stopping at the last row), and names columns from
        /// the trimmed header cells. It then adds columns for any later row in the first quarter
        /// that has more cells than the header; with a 3-cell header and a 5-cell row, indices 3
        /// and 4 are named by GetColumnLetter.
        /// </summary>
        private void ReadHeaderColumns(CQf[] rows, CBw columns, Cyw<string, int> sections)
        {
            this.ReadSheetSize(rows);
            this.headerRow += sections.L(Djy.M(this.fwh));

            while (this.headerRow < rows.Length - 1 && this.Mj(rows[this.headerRow])) {
                ++this.headerRow;
            }
            int headerCount = rows[this.headerRow].Gj("excel:_");
            int maxCount = headerCount;
            int i;
            string name;
            for (i = 0; i < headerCount; ++i) {
                name = rows[this.headerRow].FZ("excel:_", i).Trim();

                if (aEk.FU(name)) {
                    name = this.GetColumnLetter(i);
                }
                this.AddColumn(columns, aEk.Fp(name));
            }

            for (i = this.headerRow; i < rows.Length / 4; ++i) {
                if (rows[i].Gj("excel:_") > maxCount) {
                    maxCount = rows[i].Gj("excel:_");
                }
            }

            for (i = headerCount; i < maxCount; ++i) {
                this.AddColumn(columns, this.GetColumnLetter(i));
            }
        }

        /// <summary>
        /// RowScan reader without X. Every row in the first quarter adds its "excel:*" keys in
        /// length-then-text order. Because X is clear here, AddColumn drops any column that
        /// columns.Contains already reports. headerRow is moved to the section named by Djy.M(fwh)
        /// so that InferColumnTypes starts scanning there.
        /// </summary>
        private void ReadColumnKeys(CQf[] rows, CBw columns, Cyw<string, int> sections)
        {
            this.ReadSheetSize(rows);
            this.headerRow += sections.L(Djy.M(this.fwh));

            for (int i = 0; i < rows.Length / 4; ++i) {
                string[] keys = rows[i].Ge("excel:*");
                aEk.MR(keys, new StringLengthComparer());
                string key;
                string name;
                string[] sortedKeys = keys;
                int j = 0;

                while (j < sortedKeys.Length) {
                    key = sortedKeys[j];
                    name = key.ToUpper().Substring(6);
                    this.AddColumn(columns, name);
                    ++j;
                }
            }
        }

        /// <summary>
        /// Starts at the text section and skips rows for which Mj holds while the next row is still
        /// text, so the scan stays inside that section. Each skipped row adds 1 to fwc.
        /// </summary>
        private void FindHeaderRow(CQf[] rows, Cyw<string, int> sections)
        {
            int count = rows.Length;
            this.headerRow = sections.L("text");
            this.headerRow = this.SkipEmptyRows(rows, this.headerRow, count);

            // With X set, a header row followed by another text row adds one more to fwc, so the
            // other sections are read one row further in.
            if (this.X && this.IsFollowedByText(rows, this.headerRow, count)) {
                ++this.fwc;
                this.SkipEmptyRows(rows, this.headerRow + 1, count);
            }
        }

        /// <summary>
        /// Returns the first index where Mj is false or where the next row is no longer in the text
        /// section. rows[index] must exist when this is called.
        /// </summary>
        private int SkipEmptyRows(CQf[] rows, int index, int count)
        {
            while (this.Mj(rows[index]) && this.IsFollowedByText(rows, index, count)) {
                ++this.fwc;
                ++index;
            }
            int result = index;
            return result;
        }

        /// <summary>
        /// False at the end of the array. Otherwise the result depends on the next row's repeat
        /// element name compared with "text".
        /// </summary>
        private bool IsFollowedByText(CQf[] rows, int index, int count)
        {
            int next = index + 1;
            bool result = next < count && aEk.Wx(rows[next].Gb("json:repeatelementname"), "text");
            return result;
        }

        /// <summary>
        /// A value of -1 in columnCount and rowCount means not yet read, so each is taken from the
        /// first row once and reused by later calls and by WriteKeyColumn. rowCount adds
        /// rss:rowindex to rss:rowcount: rowcount 20 and rowindex 2 give 22.
        /// </summary>
        private void ReadSheetSize(CQf[] rows)
        {
            bool known = this.columnCount < 0;

            if (known) {
                this.columnCount = aEk.dn(rows[0].Gb("rss:colcount"));
            }
            known = this.rowCount < 0;

            if (known) {
                this.rowCount = aEk.dn(rows[0].Gb("rss:rowcount")) + aEk.dn(rows[0].Gb("rss:rowindex"));
            }
            // Throws only for a single-row response whose column and row counts are both 1 and for
            // which aEk.FU holds on the "excel:a" value.
            known = rows.Length != 1 || this.columnCount != 1 || this.rowCount != 1 || !aEk.FU(rows[0].Gb("excel:a"));

            if (!known) {
                throw DTv.g("500", "No columns exist on this worksheet.", new object[0]);
            }
        }

        /// <summary>
        /// Creates an axs column with seven option flags set after options.O(). A column that
        /// columns.Contains already reports is still added when X is set, and dropped otherwise.
        /// </summary>
        private void AddColumn(CBw columns, string name)
        {
            axa options = new axa();
            options.O();
            options.V = true;
            options.l = true;
            options.g = true;
            options.w = true;
            options.N = true;
            options.B = true;
            options.h = true;
            axs column = new axs(name, options);
            bool skip = columns.Contains((object)column) && !this.X;

            if (!skip) {
                columns.Add((object)column);
            }
        }

        /// <summary>
        /// Passes a zero-based index to DTG.D, shifted by fvy.P() - 1 when fvy is present and e is
        /// clear. Example: fvy.P() of 3 turns index 0 into DTG.D(2).
        /// </summary>
        private string GetColumnLetter(int index)
        {
            string letter;
            int offset = 0;

            if (fvy != null && !this.e) {
                offset = fvy.P() - 1;
            }
            letter = DTG.D(index + offset);
            string result = letter;
            return result;
        }

        /// <summary>
        /// Acts only for RowScan with a positive depth. For each column whose M() is not "String",
        /// it visits rows from first up to last. A formula found at row + formulaOffset while F is
        /// set marks the column "string". Otherwise the cell goes to column.J with culture when X
        /// is set, or to column.C when it is not.
        /// </summary>
        private void InferColumnTypes(string culture, string mode, int depth, CQf[] rows, CBw columns, int formulaOffset)
        {
            int first;
            int last;
            int i;
            axs column;
            string type;
            int row;

            if (depth > 0 && Czr.I(mode, "RowScan")) {
                // first skips the header row when X is set. last is one section length past first,
                // capped at rows.Length so rows[row] stays inside the array. Example: X set,
                // headerRow 0 and 100 rows give first 1 and last 25, so rows 1 to 24 are visited.
                first = this.X ? this.headerRow + 1 : this.headerRow;
                last = first + rows.Length / 4 - 1;

                if (last > rows.Length) {
                    last = rows.Length;
                }

                for (i = 0; i < columns.S(); ++i) {
                    column = (axs)columns.O(i);
                    type = column.M();

                    if (!aEk.Wx(type, "String")) {
                        row = first;

                        while (row < last) {
                            // With X, cells are taken by position i under "excel:_". Without X,
                            // they are taken under the column's own name key at index 0.
                            if (this.F && formulaOffset > 0 && aEk.D(rows[row + formulaOffset].FZ(this.X ? "excel:_" : "excel:" + column.T().ToLower(), this.X ? i : 0), "=", true)) {
                                column.L("string");
                            } else if (this.X) {
                                column.J(rows[row].FZ("excel:_", i), culture);
                            } else {
                                column.C(rows[row].FZ("excel:" + column.T().ToLower(), 0));
                            }
                            ++row;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Emits the read-only int "Id" key column before any data column. Its name goes through
        /// this.C with the same usedNames that WriteColumns uses. It also carries sheet-wide
        /// values: header index, column and row counts, fwe as maxrow and fwf as lastColumn. Djf
        /// reads "other:lastColumn" and "OTHER:HEADERINDEX" under these keys.
        /// </summary>
        private void WriteKeyColumn()
        {
            string name = this.C("Id", this.usedNames, false);
            fvt.FN("ColumnName", name);
            fvt.FN("TableName", fvs.Gb("TableName"));
            fvt.FN("BaseSchemaName", this.schemaName);
            fvt.FN("IsKey", "true");
            fvt.FN("DataTypeName", "int");
            fvt.FN("IsReadOnly", "true");
            fvt.FN("Description", "The primary key of the table.");

            // With e set and a range in fvy, the header index is fvy.S(). Otherwise it is fwd from
            // GetUsedRangeLastColumn.
            if (this.e && fvy != null) {
                fvt.FN("OTHER:HEADERINDEX", string.Concat((object)fvy.S()));
            } else {
                fvt.FN("OTHER:HEADERINDEX", string.Concat((object)this.fwd));
            }
            fvt.FN("other:columncount", string.Concat((object)this.columnCount));
            fvt.FN("other:rowcount", string.Concat((object)this.rowCount));
            fvt.FN("other:maxrow", string.Concat((object)this.fwe));
            fvt.FN("other:lastColumn", this.fwf);
            fvt.lo();
        }

        /// <summary>
        /// Writes the key column, then one row per entry in columns. Entries are axs objects from
        /// AddColumn or Djy.ec objects from the other readers, and only a Djy.ec supplies a format.
        /// </summary>
        private void WriteColumns(bool useSimpleNames, CBw columns)
        {
            this.WriteKeyColumn();
            string dataType;
            string name;
            string format;
            object column;

            for (int i = 0; i < columns.S(); ++i) {
                // With e set, X clear and fvy present, positions before fvy.P() - 1 are skipped;
                // fvy.P() of 3 skips i 0 and 1. WriteColumnIndex subtracts the same amount from
                // the rest.
                if (this.e && !this.X && fvy != null && i + 1 < fvy.P()) {
                    continue;
                }
                format = "";
                column = columns.O(i);

                if (column is axs) {
                    name = this.C(((axs)column).T(), this.usedNames, useSimpleNames);
                    dataType = ((axs)column).M();
                } else {
                    name = this.C(((Djy.ec)column).V(), this.usedNames, useSimpleNames);
                    dataType = ((Djy.ec)column).E();
                    format = ((Djy.ec)column).S();
                }

                // A column whose name comes back from this.C as "_" is left out.
                if (aEk.Wx(name, "_")) {
                    continue;
                }
                fvt.FN("ColumnName", name);
                fvt.FN("TableName", fvs.Gb("TableName"));
                fvt.FN("BaseSchemaName", this.schemaName);
                fvt.FN("IsKey", "false");

                // The declared type is string for FormattedValue outside RowScan and for the None
                // layout. An "unknown" type becomes string and "currency" becomes decimal. The
                // type before this mapping is still written to other:CalculatedDataType.
                if ((aEk.Wx(this.fwh, "FormattedValue") && !aEk.Wx(this.fwg, "RowScan")) || aEk.Wx(this.fwg, "None")) {
                    fvt.FN("DataTypeName", "string");
                } else if (Czr.I(dataType, "unknown")) {
                    fvt.FN("DataTypeName", "string");
                } else if (Czr.I(dataType, "currency")) {
                    fvt.FN("DataTypeName", "decimal");
                } else {
                    fvt.FN("DataTypeName", dataType);
                }
                fvt.FN("other:CalculatedDataType", dataType);
                this.WriteColumnIndex(i);
                this.WriteColumnFormat(this.fwg, format);
                fvt.FN("IsReadOnly", "false");
                fvt.FN("Description", "This field is dynamic and maps to the corresponding spreadsheet column.");
                fvt.lo();
            }
        }

        /// <summary>
        /// Turns the position in columns into other:ColumnIndex. With e set, X clear and fvy
        /// present, it subtracts fvy.P() - 1, so fvy.P() 3 and position 2 give 0. RowScan without X
        /// subtracts 1, and the remaining cases store the position unchanged.
        /// </summary>
        private void WriteColumnIndex(int index)
        {
            if (this.e) {
                if (this.X) {
                    fvt.FN("other:ColumnIndex", string.Concat((object)index));
                } else if (fvy == null) {
                    fvt.FN("other:ColumnIndex", string.Concat((object)index));
                } else {
                    fvt.FN("other:ColumnIndex", string.Concat((object)(index - fvy.P() + 1)));
                }
            } else if (aEk.Wx("RowScan", this.fwg)) {
                if (this.X) {
                    fvt.FN("other:ColumnIndex", string.Concat((object)index));
                } else {
                    fvt.FN("other:ColumnIndex", string.Concat((object)(index - 1)));
                }
            } else {
                fvt.FN("other:ColumnIndex", string.Concat((object)index));
            }
        }

        /// <summary>
        /// Only the ColumnFormat layout stores the column's own format; the other layouts store
        /// "@".
        /// </summary>
        private void WriteColumnFormat(string mode, string format)
        {
            bool check = !aEk.Wx("ColumnFormat", mode);

            if (!check) {
                fvt.FN("OTHER:COLUMNFORMAT", format);
            } else {
                fvt.FN("OTHER:COLUMNFORMAT", "@");
            }
        }

        public string HZ()
        {
            string result = "";
            return result;
        }

        /// <summary>
        /// One set shared by the key column and every data column in their this.C calls.
        /// </summary>
        private Czs usedNames = new Czs();
        /// <summary>
        /// Row index into the response. FindHeaderRow sets it, and the RowScan readers add a
        /// section offset to it.
        /// </summary>
        private int headerRow = 0;
        /// <summary>
        /// -1 until ReadSheetSize reads the value from the response; rowCount uses the same
        /// convention.
        /// </summary>
        private int columnCount = -1;
        private int rowCount = -1;
        private int firstColumn = 0;
    }
}
