/*
 * Builds the column list for one sheet. It opens the workbook for the connection and reads up to
 * scanDepth rows through a WYu reader. From those rows it takes header names and column types,
 * then writes one record per column, with the RowId key first. The Header and typedetectionscheme
 * settings decide how many rows are read and where types come from: scanned values for rowscan and
 * columnstyle, or the reader's column info. When WJS.S(bounds) is false, the used range is
 * detected from the scanned rows and stored on the workbook. Failures are rethrown as Af, and
 * reader.tZ runs in finally.
 */
using System;

namespace rxo220u {

    internal class Ske : SkS, fV {

        #region Methods

        public string yg() {
            string result = "";
            return result;
        }

        public void HQ(cef request) {
            Xl connection = (Xl)request.kX("connection");
            WYM workbook = null;
            try {
                workbook = SkS.dou.R(connection.DJ("_userconnection"), request);
            } catch (Exception ex) {
                throw new Af("FastGetHeader", pO.Fh(ex));
            }

            bool header = pO.QH(connection.DJ("Header"), true);
            bool ignoreCalcError = pO.QH(connection.DJ("ignorecalcerror"), false);
            bool useSimpleNames = pO.QH(connection.DJ("UseSimpleNames"), false);
            bool includeCustomNames = pO.QH(request.kc("includecustomnames"), true);
            string dimension = connection.DJ("Dimension");
            // An unrecognised scheme keeps scanDepth 1, with rowScan and noDetection false, so
            // types come from reader.tt().
            int scanDepth = 1;
            bool rowScan = false;
            bool noDetection = false;
            bool columnStyle = false;
            string scheme = SkS.m(request, "typedetectionscheme", "NONE");
            int skipTop = pO.Qw(connection.DJ("skipTop"), 0);
            if (pO.QN(scheme, "rowscan")) {
                rowScan = true;
                scanDepth = pO.Qw(request.kc("rowScandepth"), 1);
                // A header row is counted in scanDepth. rowScandepth 3 with Header on reads 4
                // rows.
                if (header) {
                    scanDepth++;
                }
            } else if (pO.QN(scheme, "none")) {
                noDetection = true;
            } else if (pO.QN(scheme, "columnstyle")) {
                rowScan = true;
                columnStyle = true;
                scanDepth = pO.Qw(request.kc("rowScandepth"), 1);
                if (header) {
                    scanDepth++;
                }
            }
            SkM.b("sheet", request);
            string sheet = request.kc("sheet");
            int firstColumn = -1, lastColumn = -1, startRow = -1;
            int firstRow = 0;
            bool detectRange = false;
            WYf range = null;
            WYu reader = null;
            try {
                WYG options = new WYG();
                options.K = skipTop;
                options.o.H = false;
                options.o.r = ignoreCalcError;
                options.o.G = columnStyle;
                options.F = dimension;
                // A non-null result from tI replaces sheet before range parsing and before the
                // reader is opened.
                if (includeCustomNames) {
                    string customName = workbook.tI(sheet);
                    if (customName != null) {
                        sheet = customName;
                    }
                }
                range = WYf.C(sheet);
                // A non-null WYf.C result supplies firstColumn, lastColumn and startRow. The
                // reader's bounds fill the columns only when both are still -1.
                if (range != null) {
                    firstColumn = range.I.J;
                    lastColumn = range.I.Q;
                    startRow = range.I.b;
                }

                reader = workbook.oy(sheet, options);
                reader.tg();
                WYd bounds = reader.tP();
                if (firstColumn == -1 && lastColumn == -1 && bounds != null) {
                    firstColumn = bounds.H;
                    lastColumn = bounds.R;
                    firstRow = bounds.j;
                }

                // When detection is needed, scanDepth is read again from the connection's
                // rowScandepth, not the request's, plus one for a header. This overrides any depth
                // the scheme set.
                if (!WJS.S(bounds)) {
                    detectRange = true;
                    scanDepth = pO.Qw(connection.DJ("rowScandepth"), 1);
                    if (header) {
                        scanDepth++;
                    }
                }
            } catch (Exception ex) {
                throw new Af("FastGetHeader", pO.Fh(ex));
            }
            try {
                int rowCount = 0;
                int indexColumn = 0;
                cud<object[]> rows = new cud<object[]>();
                bool noRows = true;
                while (reader.tX()) {
                    noRows = false;
                    object[] row = reader.tQ();
                    // Slot 0 of each row holds its row number. Rows before firstRow or startRow
                    // are skipped and do not count toward scanDepth.
                    int rowIndex = (int)row[indexColumn];
                    if (firstRow > rowIndex) {
                        continue;
                    }
                    if (startRow != -1 && startRow > rowIndex) {
                        continue;
                    }
                    if (row != null) {
                        rows.Add(row);
                    }

                    rowCount++;
                    if (rowCount >= scanDepth) {
                        break;
                    }
                }
                // The detected range is stored through workbook.E. It sets the columns only when
                // no range came from WYf.C.
                if (detectRange) {
                    WYd detected = this.DetectRange(rows);
                    workbook.E(sheet, WJS.G(detected));
                    if (range == null) {
                        firstColumn = detected.H;
                        lastColumn = detected.R;
                    }
                }

                // When nothing was read but a last column is known, one all-null row is added so
                // every column still gets a record. firstColumn 1 and lastColumn 3 give 4 slots: 0
                // for RowId and 1 to 3 for columns.
                if (noRows && lastColumn != -1) {
                    rows.Add(new object[lastColumn + 2 - firstColumn]);
                }
                string[] headerValues = this.GetHeaderNames(rows, header, lastColumn + 2 - firstColumn, useSimpleNames);
                int[] columnTypes = this.GetColumnTypes(rows, reader.tt(), header, rowScan, noDetection);
                string[] headerNames = new string[0];
                string headerNamesValue = request.kc("headernames");
                if (!pO.YF(headerNamesValue)) {
                    headerNames = pO.bE(headerNamesValue, ",");
                }
                // Without detection, a last column past the header array is refused.
                if (!detectRange && lastColumn != -1 && lastColumn >= headerValues.Length) {
                    throw Skh.Y("ExcelException", "The selected range is out of the index.", new object[0]);
                }
                // Names are counted by their pO.Wg key, and RowId is registered first. Repeated
                // "Name" columns become Name, Name1, Name2, and a sheet column called RowId
                // becomes RowId1.
                clp<string, int> usedNames = new clp<string, int>();
                for (int column = 0; column < headerValues.Length; column++) {
                    int dataType = 16;
                    if (columnTypes != null && column < columnTypes.Length) {
                        // A 0 type means no non-null value was scanned. Like a missing entry, it
                        // falls back to 16.
                        dataType = columnTypes[column] == 0 ? 16 : columnTypes[column];
                    }

                    // Slot 0 always becomes the RowId record, whatever the header holds. Its type
                    // is columnTypes[0].
                    if (column == 0) {
                        request.aa("IsKey", "true");
                        request.aa("IsReadOnly", "true");
                        request.aa("Description", "The auto generated primary key of the table");
                        request.aa("DataTypeName", JWO.d(dataType));
                        request.aa("InternalColumnName", "RowId");
                        request.aa("ColumnName", "RowId");
                        usedNames.HJ(pO.Wg("RowId"), 1);
                    } else {
                        // Slot numbers match sheet columns, so columns outside firstColumn to
                        // lastColumn get no record.
                        if ((firstColumn != -1 && firstColumn > column) || (lastColumn != -1 && lastColumn < column)) {
                            continue;
                        }

                        string internalName = WJS.j(column);
                        request.aa("InternalColumnName", internalName);
                        request.aa("IsKey", "false");
                        request.aa("IsReadOnly", "false");
                        request.aa("Description", "The column is auto generated and mapped to a column in the worksheet");
                        request.aa("DataTypeName", JWO.d(dataType));
                        string columnName;
                        // headernames is indexed by slot, and slot 0 is RowId, so its first entry
                        // never names a sheet column.
                        if (column < headerNames.Length) {
                            columnName = headerNames[column];
                        } else {
                            columnName = pO.YF(headerValues[column]) ? internalName : headerValues[column];
                        }
                        string key = pO.Wg(columnName);
                        if (usedNames.ContainsKey(key)) {
                            int count = usedNames.m(key);
                            columnName += count;
                            usedNames.HJ(key, count += 1);
                        } else {
                            usedNames.HJ(key, 1);
                        }
                        request.aa("ColumnName", columnName);
                    }
                    request.FL();
                }
            } catch (Exception ex) {
                throw new Af("FastGetHeader", pO.Fh(ex));
            } finally {
                if (reader != null) {
                    try {
                        reader.tZ();
                    } catch (Exception) {
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Maps a value's runtime type to a numeric code. Null gives 0, which ScanColumnTypes
        /// treats as no information. An unmatched type gives 16.
        /// </summary>
        private int GetValueType(object value) {
            if (value == null) {
                return 0;
            } else if (value is double) {
                return 8;
            } else if (value is int) {
                return 11;
            } else if (value is BZ) {
                return 5;
            } else if (value is pd) {
                return 17;
            } else if (value is AG) {
                return 6;
            } else if (value is bool) {
                return 3;
            }
            return 16;
        }

        /// <summary>
        /// The array is at least minLength long. Without a header every entry stays null, so each
        /// column falls back to its internal name. With no rows a two-element array is returned.
        /// </summary>
        private string[] GetHeaderNames(cud<object[]> rows, bool header, int minLength, bool useSimpleNames) {
            if (rows.w() > 0) {
                object[] firstRow = rows.A(0);
                int length = minLength > firstRow.Length ? minLength : firstRow.Length;
                string[] names = new string[length];
                if (header) {
                    for (int index = 0; index < names.Length && index < firstRow.Length; index++) {
                        if (useSimpleNames) {
                            string text = SkM.S(firstRow[index]);
                            names[index] = pO.Yq(text == null ? "" : text);
                        } else {
                            names[index] = SkM.S(firstRow[index]);
                        }
                    }
                }
                return names;
            }
            return new string[2];
        }

        /// <summary>
        /// When no scan is used and the reader has no column info, only slot 0 is typed, as 11. HQ
        /// then gives every other column 16.
        /// </summary>
        private int[] GetColumnTypes(cud<object[]> rows, WYO[] columns, bool header, bool rowScan, bool noDetection) {
            int[] types = null;
            if (rowScan) {
                types = this.ScanColumnTypes(rows, header);
            } else if (columns != null) {
                types = new int[columns.Length];
                for (int index = 0; index < columns.Length; index++) {
                    if (noDetection && index != 0) {
                        types[index] = 16;
                    } else {
                        types[index] = columns[index].Y();
                    }
                }
            } else {
                int[] defaultTypes = new int[1];
                defaultTypes[0] = 11;
                types = defaultTypes;
            }

            return types;
        }

        /// <summary>
        /// The header row is skipped, and the first data row fixes the width. Nulls are ignored,
        /// the first typed value sets a column's code, and a different later code turns it to 16.
        /// An int (11) then a double (8) gives 16. No data rows returns null.
        /// </summary>
        private int[] ScanColumnTypes(cud<object[]> rows, bool header) {
            int[] types = null;
            int columnCount = 0;
            int rowCount = rows.w();
            for (int rowIndex = header ? 1 : 0; rowIndex < rowCount; rowIndex++) {
                object[] row = rows.A(rowIndex);
                if (types == null) {
                    columnCount = row.Length;
                    types = new int[columnCount];
                }

                for (int column = 0; column < types.Length && column < row.Length; column++) {
                    int type = GetValueType(row[column]);
                    if (type == 0) {
                        continue;
                    }
                    if (types[column] == 0) {
                        types[column] = type;
                    } else if (types[column] != type) {
                        types[column] = 16;
                    }
                }
            }

            return types;
        }

        /// <summary>
        /// bounds holds start column, end column, start row and a final 0. The start row is 1 plus
        /// the count of all-empty rows before the first value. An empty row followed by one with
        /// values in columns 2 and 4 gives 2, 4, 2, 0.
        /// </summary>
        private WYd DetectRange(cud<object[]> rows) {
            int[] bounds = new int[] { 0, 1, 1, 1 };
            bool leadingEmpty = true;
            for (int rowIndex = 0; rowIndex < rows.w(); rowIndex++) {
                object[] row = rows.A(rowIndex);
                for (int column = 1; column < row.Length; column++) {
                    if (row[column] != null) {
                        // Slot 0 holds the row number and is skipped; raw indexes from 1 already
                        // match 1-based sheet columns, and 0 marks a start column not yet found.
                        bounds[0] = bounds[0] != 0 && bounds[0] <= column ? bounds[0] : column;
                        bounds[1] = bounds[1] >= column ? bounds[1] : column;
                        leadingEmpty = false;
                    }
                }

                if (leadingEmpty) {
                    bounds[2]++;
                }
            }

            // If no value was found at all, the start column defaults to 1.
            if (bounds[0] == 0) {
                bounds[0] = 1;
            }
            bounds[3] = 0;
            return new WYd(bounds[0], bounds[1], bounds[2], bounds[3]);
        }

        #endregion

    }

}
