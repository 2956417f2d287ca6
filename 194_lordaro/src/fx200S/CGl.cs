/*
 * Reads rows from a worksheet range and renames each row's positional values to column letters. QQ
 * builds the request URL from the range, sheetname, url, maxrow and lastColumn inputs and adds
 * element maps for the row index and counts. It then starts the read through mN with a CSZ parser
 * and this object. uA handles each returned row, and the fields below carry state from QQ into
 * every uA call.
 */
using System;


namespace fx200S {
    internal class CGl: CGw, EF, FS {
        private dmn context = null;
        private bool isWholeSheet = false;
        /// <summary>
        /// These start at -1; for a whole-sheet read uA raises them to the largest values lQ.mL
        /// returns for the rows and columns seen.
        /// </summary>
        private int lastRow = -1;
        private int lastColumn = -1;
        private int firstRow = 1;
        private int firstColumn = 1;
        private int rowNumber = 0;
        private int columnCount = 0;
        private int rowCount = 0;

        public void QQ(dmn a) {
            context = a;
            djC item = a.wd();
            lQ.Fz(a.wV(), item, false);
            String range = a.Nx("range");
            String sheetName = a.Nx("sheetname");
            String url = a.Nx("url");
            String maxRow = a.Nx("maxrow");
            String lastColumnName = a.Nx("lastColumn");
            // This start row applies only when no range is given, since a range replaces it with
            // its own first row.
            firstRow = lQ.W(a.Nx("OTHER:STARTROWNUMBER"), 0);
            bool noRange = lQ.my(range);
            if (!noRange) {
                CGC cells = new CGC(range);
                firstRow = cells.k();
                lastRow = cells.G();
                // A range ending before row 3 is widened so that lastRow is at least 3.
                bool tooSmall = lastRow < 3;
                if (tooSmall) {
                    lastRow = 3;
                }
                firstColumn = cells.c();
                lastColumn = cells.r();
                // Range A2:C10 on Sheet1 appends Sheet1/Range(address='a2:c10') to the URL.
                sheetName = sheetName + '/' + cells.q();
                url += sheetName;
            }else {
                isWholeSheet = true;
                // A start row of 5 with lastColumn E requests only A5:E5; otherwise the request
                // covers A1 through lastColumn and maxrow, such as A1:E100.
                bool hasStart = firstRow > 0;
                if (hasStart) {
                    url = url + sheetName + "/Range(address='A" + firstRow + ':' + lastColumnName + firstRow + "')";
                }else {
                    url = url + sheetName + "/Range(address='A1:" + lastColumnName + maxRow + "')";
                }
            }
            // Each path is followed by the name its value is stored under; keep the pairs together
            // and in this order.
            item.dy("elementmap:path#", "json/rowIndex");
            item.dy("elementmap:name#", "__startrow");
            item.dy("elementmap:path#", "json/columnCount");
            item.dy("elementmap:name#", "__colcount");
            item.dy("elementmap:path#", "json/rowCount");
            item.dy("elementmap:name#", "__rowcount");
            item.dy("url", url);
            ((dmZ)a).mN(new CSZ(), item, this);
        }

        public void uA(djC row) {
            // A row with no excel:_ values still advances rowNumber, so later rows keep their
            // positions.
            if ((row.Ki("excel:_") == 0)) {
                rowNumber++;
            }else {
                int startRow = lQ.W(row.KJ("excel:__startrow"), 0);
                bool found = startRow > 0;
                if (found) {
                    // A reported index of 4 sets firstRow to 5, and rss:rowindex later reports 4
                    // again.
                    firstRow = startRow + 1;
                }
                int colCount = lQ.W(row.KJ("excel:__colcount"), 0);
                found = colCount > 0;
                if (found) {
                    columnCount = colCount;
                }
                int rows = lQ.W(row.KJ("excel:__rowcount"), 0);
                found = rows > 0;
                if (found) {
                    rowCount = rows;
                }
                int count = row.Ki("excel:_");
                int index = 0;
                while (index < count) {
                    String rowText = lQ.mu(firstRow + rowNumber);
                    // The zero-based position firstColumn - 1 + index passes through lQ.mu and
                    // lQ.W, with index as W's second argument. CGw.P then turns the result into
                    // the letter used in the excel: name.
                    String columnText = lQ.mu(firstColumn - 1 + index);
                    if (isWholeSheet) {
                        int rowValue = lQ.mL(rowText);
                        int columnValue = lQ.mL(columnText);
                        lastRow = rowValue > lastRow ? rowValue : lastRow;
                        lastColumn = columnValue > lastColumn ? columnValue : lastColumn;
                    }
                    String name = CGw.P(lQ.W(columnText, index)).ToLower();
                    String value = row.dO("excel:_", index);
                    row.dy("excel:" + name, value);
                    index++;
                }
                row.dy("rss:rownumber", rowNumber.ToString());
                row.dy("rss:colcount", columnCount.ToString());
                row.dy("rss:rowcount", rowCount.ToString());
                row.dy("rss:rowindex", (firstRow - 1).ToString());
                rowNumber++;
                context.wp();
            }
        }

        public String Ql() {
            string text = null;
            return text;
        }
    }
}
