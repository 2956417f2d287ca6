/*
 * Answers a query against one sheet. HQ opens the workbook from settings built by SkS.b and gets a
 * reader for the sheet. If the request has any attribute whose name starts with "map:", it writes
 * those mapped cell ranges. Otherwise it pages through the sheet and builds one record per sheet
 * row from the cursor's cell-by-cell walk. Paging state goes back to the caller through rows@next
 * and nextrow. In finally, the workbook is passed to n unless SZn.U holds for settings.F.
 */
using System;

namespace rxo220u {

    internal class SkO : SkS, fV {

        public string yg() {
            string result = "";
            return result;
        }

        public void HQ(cef request) {
            if (!SkS.m(request)) {
                throw Skh.Y("QueryException", "This Excel file version is not supported.", new object[0]);
            }
            string sheet = request.kc("sheet");
            if (pO.YF(sheet)) {
                throw Skh.Y("QueryException", "You must specify a sheet", new object[0]);
            }
            Skn settings = SkS.b(request);
            SZh workbook = null;
            try {
                workbook = SZn.n(settings, false, false);
                workbook.m();
                SZX sheetReader = SkS.S(workbook, sheet);
                cup mappings = this.GetMappings(request);
                if (mappings.O() > 0) {
                    this.WriteMappings(request, workbook, sheetReader, mappings);
                } else {
                    this.ReadRows(request, sheetReader);
                }
            } finally {
                // This runs even when reading throws.
                if (workbook != null && !SZn.U(settings.F)) {
                    workbook.n();
                }
            }
        }

        /// <summary>
        /// Collects every attribute name from JQ().Ma("*") that starts with "map:", keeping the
        /// prefix. The prefix is needed because WriteMappings reads each value by its full name
        /// before stripping it.
        /// </summary>
        private cup GetMappings(cef request) {
            cOA attributes = request.JQ();
            string[] names = attributes.Ma("*");
            cup mappings = new cup();
            for (int index = 0; index < names.Length; index++) {
                if (names[index].StartsWith("map:")) {
                    mappings.Add(names[index]);
                }
            }
            return mappings;
        }

        /// <summary>
        /// For each mapping, the attribute's value is the cell address and the name without "map:"
        /// is the output name. An empty address is skipped. A range two rows by two columns mapped
        /// as map:Total writes four values under Total at positions 0 to 3, row by row.
        /// </summary>
        private void WriteMappings(cef request, SZh workbook, SZX sheetReader, cup mappings) {
            for (int index = 0; index < mappings.O(); index++) {
                string name = (string)mappings.C(index);
                string address = request.kc(name);
                name = cuZ.l(name, "map:".Length);
                if (pO.YF(address)) {
                    continue;
                }
                // An address without a colon is passed through C, which can swap a defined name
                // for the reference it points to.
                if (address.IndexOf(":") < 0) {
                    address = C(address, workbook);
                }
                sheetReader.p(address);
                Skk cursor = sheetReader.j();
                sheetReader.G();
                if (!cursor.y.C()) {
                    // Position is declared inside the mapping loop, so each mapping numbers its
                    // values from 0 again.
                    for (int position = 0, row = cursor.y.k; row <= cursor.y.q; row++) {
                        cursor.BB(row);
                        for (int column = cursor.y.s; column <= cursor.y.m; column++) {
                            cursor.Bc(column);
                            request.IL(name, cursor.BF(null), position);
                            position++;
                        }
                    }
                }
            }
            // FL runs once after all mappings, so every mapped value goes into a single record.
            request.FL();
        }

        /// <summary>
        /// Values for the current row are written as the cursor moves. A record is closed when the
        /// cursor's row changes, or after the loop for the final row. RowEmpty stays true until a
        /// value for which pO.YF is false appears.
        /// </summary>
        private void ReadRows(cef request, SZX sheetReader) {
            int pageSize = pO.Qw(request.kc("count"), 100);
            int limit = pO.Qw(request.kc("limit"), int.MaxValue);
            int startRow = pO.Qw(request.kc("rows@next"), -1);
            string criteria = request.kc("criteria");
            string orderBy = request.kc("orderby");
            bool showEmptyRows = pO.QH(request.kc("ShowEmptyRows"), false);
            // Criteria or orderby are only accepted with SupportEnhancedSQL. The limit is then
            // lifted, so it no longer stops the walk.
            if (!(pO.YF(criteria) && pO.YF(orderBy))) {
                bool enhancedSql = pO.QH(request.kc("SupportEnhancedSQL"), false);
                if (!enhancedSql) {
                    throw Skh.Y("QueryException", "Enable SupportEnhancedSQL to support queries.", new object[0]);
                }
                limit = int.MaxValue;
            }
            // Columns and types are indexed by the cursor's column offset from y.s. An
            // internalcolumns list, split on semicolons, must therefore be in sheet order and
            // cover the range width.
            string[] columns;
            string[] types;
            if (pO.YF(request.kc("internalcolumns"))) {
                cud<SZY> sheetColumns = SkS.U(request, sheetReader.f());
                int columnCount = sheetColumns.w();
                columns = new string[columnCount];
                types = new string[columnCount];
                for (int index = 0; index < sheetColumns.w(); index++) {
                    columns[index] = sheetColumns.A(index).dpf;
                    types[index] = sheetColumns.A(index).W;
                }
            } else {
                columns = pO.bE(request.kc("internalcolumns"), ";");
                types = pO.bE(request.kc("columntypes"), ";");
            }
            // A null entry means a plain value. Otherwise tu supplies the value when pO.QN holds
            // for the RTF name and the column name. When it does not, tu is written under the RTF
            // name and BF gives the value.
            string[] rtfColumns = SkS.l(columns, request.kc("rtfcolumns"), request.kc("rtfmappingcolumns"));
            sheetReader.G();
            Skk cursor = sheetReader.j();
            int emitted = 0;
            int total = 0;
            // On resume, total counts the rows skipped from the range start so limit still applies
            // to the whole result. With a range starting at row 1 and rows@next 101, total starts
            // at 100.
            if (startRow > 0) {
                total += startRow - cursor.y.k;
                cursor.BB(startRow);
            }
            // lastRow is the row whose values are being gathered. A different cursor.tv() means
            // that row is complete.
            int lastRow = cursor.tv();
            bool rowEmpty = true;
            do {
                if (lastRow != cursor.tv()) {
                    // Page size and limit are checked before the finished row is emitted, so a
                    // full page stops the walk at the start of the next row.
                    if (!(emitted != pageSize && total < limit)) {
                        break;
                    }
                    if (rowEmpty) {
                        // With showEmptyRows, every row from lastRow up to the cursor's row gets a
                        // rowid-only record, and the paging markers are set on the record that
                        // fills the page. Without it, lastRow jumps to the cursor's row and
                        // nothing is counted.
                        if (lastRow < cursor.tv() && showEmptyRows) {
                            do {
                                request.aa("rowid", SkS.V(lastRow) + "");
                                if (emitted + 1 == pageSize && limit > total + 1) {
                                    request.aa("rows@next", (lastRow + 1) + "");
                                    request.aa("nextrow", (lastRow + 1) + "");
                                }
                                request.FL();
                                lastRow++;
                                emitted++;
                                total++;
                            } while (lastRow != cursor.tv() && emitted != pageSize && total < limit);
                        } else {
                            lastRow = cursor.tv();
                        }
                    } else {
                        rowEmpty = true;
                        emitted++;
                        total++;
                        request.aa("rowid", SkS.V(lastRow) + "");
                        lastRow = cursor.tv();
                        // rows@next gets the cursor's current row, which is the first row not yet
                        // emitted. A later call passing it back resumes there. With pageSize 100,
                        // the 100th row sets it, provided limit allows more.
                        if (emitted == pageSize && limit > total) {
                            request.aa("rows@next", cursor.tv() + "");
                            request.aa("nextrow", cursor.tv() + "");
                        }
                        request.FL();
                    }
                }
                // The column offset is relative to the range start: with y.s at 2 and the cursor
                // at column 4, index 2 is used.
                int column = cursor.tr() - cursor.y.s;
                string value;
                if (rtfColumns[column] == null) {
                    value = cursor.BF(types[column]);
                } else {
                    if (pO.QN(rtfColumns[column], columns[column])) {
                        value = cursor.tu();
                    } else {
                        request.aa(rtfColumns[column], cursor.tu());
                        value = cursor.BF(types[column]);
                    }
                }
                // Once a value for which pO.YF is false is seen, the row stays non-empty for the
                // rest of its cells.
                if (rowEmpty) {
                    rowEmpty = pO.YF(value);
                }
                request.aa(columns[column], value);
            } while (cursor.to());
            // The loop ends without seeing another row change, so the last gathered row is flushed
            // here under the same page and limit checks.
            if (!rowEmpty && lastRow != cursor.tv() && emitted < pageSize && total < limit) {
                emitted++;
                total++;
                request.aa("rowid", SkS.V(lastRow) + "");
                if (emitted == pageSize && limit > total) {
                    request.aa("rows@next", cursor.tv() + "");
                    request.aa("nextrow", cursor.tv() + "");
                }
                request.FL();
            }
        }

        /// <summary>
        /// Looks name up through workbook.n. When the result has a "!" after position 0, the text
        /// after it is returned after pO.fM with "$" and "". Without a reference, or with "!"
        /// absent or first, name comes back unchanged.
        /// </summary>
        protected string C(string name, SZh workbook) {
            int position = -1;
            string reference = workbook.n(name);
            if (!pO.YF(reference)) {
                position = reference.IndexOf("!");
                if (position > 0) {
                    return pO.fM(cuZ.l(reference, position + 1), "$", "");
                }
            }
            return name;
        }

    }

}
