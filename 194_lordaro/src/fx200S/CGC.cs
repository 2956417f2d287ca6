using System;


namespace fx200S {
    internal class CGC {
        private int startRow;
        private int endRow;
        private int startColumn;
        private String startColumnName;
        private int endColumn;
        private String endColumnName;

        public CGC() {}

        /// <summary>
        /// Uppercasing first lets a1:c4 parse like A1:C4, since the letter scans below only accept
        /// A to Z.
        /// </summary>
        public CGC(String range) {
            Parse(range.ToUpper());
        }

        private void Parse(String range) {
            // A colon that is not last gives separate start and end cells, a trailing colon as in
            // A1: throws the range-format error, and no colon sets only the start cell.
            if ((range.IndexOf(":") > -1 && !(range.IndexOf(":") == range.Length - 1))) {
                SetCell(dKQ.I(range, 0, range.IndexOf(":")), true);
                SetCell(dKQ.I(range, range.IndexOf(":") + 1, range.Length), false);
            }else {
                if ((range.IndexOf(":") > -1 && range.IndexOf(":") == range.Length - 1)) {
                    throw CSn.q("ExcelOnline Exception", "The range format was invalid. Use the format A1:C4 to specify a range.");
                }
                SetCell(range, true);
            }
        }

        private void SetCell(String cell, bool isStart) {
            if (isStart) {
                // In A1 form the leading letters are the column name and the rest, passed to lQ.W
                // with 0 as its second argument, is the row; B12 gives column B, number 2, and row
                // 12.
                if (!IsRowColumn(cell)) {
                    String sb = "";
                    int p = 0;
                    while (p < cell.Length && cell[p] >= 'A' && cell[p] <= 'Z') {
                        sb += cell[p++];
                    }
                    j(lQ.W(dKQ.X(cell, p), 0));
                    mY(sb);
                }else {
                    // In R1C1 form the first character is dropped, the following digits become the
                    // row, one character is skipped, and the next digits become the column number,
                    // whose name G then derives.
                    cell = dKQ.X(cell, 1);
                    String sb = "";
                    int p = 0;
                    while (p < cell.Length && cell[p] >= '0' && cell[p] <= '9') {
                        sb += cell[p++];
                    }
                    j(lQ.W(sb, 0));
                    p++;
                    sb = "";
                    while (p < cell.Length && cell[p] >= '0' && cell[p] <= '9') {
                        sb += cell[p++];
                    }
                    G(lQ.W(sb, 0));
                }
            }else {
                if (!IsRowColumn(cell)) {
                    String sb = "";
                    int p = 0;
                    while (p < cell.Length && cell[p] >= 'A' && cell[p] <= 'Z') {
                        sb += cell[p++];
                    }
                    q(lQ.W(dKQ.X(cell, p), 0));
                    ma(sb);
                }else {
                    cell = dKQ.X(cell, 1);
                    String sb = "";
                    int p = 0;
                    while (p < cell.Length && cell[p] >= '0' && cell[p] <= '9') {
                        sb += cell[p++];
                    }
                    q(lQ.W(sb, 0));
                    p++;
                    sb = "";
                    while (p < cell.Length && cell[p] >= '0' && cell[p] <= '9') {
                        sb += cell[p++];
                    }
                    mv(lQ.W(sb, 0));
                }
            }
        }

        /// <summary>
        /// Only the uppercase letters are kept, so R5C2 yields RC, which is compared with RC
        /// through dKQ.T.
        /// </summary>
        private bool IsRowColumn(String cell) {
            String sb = "";
            for (int p = 0;p < cell.Length;p++) {
                if ((cell[p] >= 'A' && cell[p] <= 'Z')) {
                    sb += cell[p];
                }
            }
            bool isRowColumn = dKQ.T(sb, "RC");
            return isRowColumn ? true : false;
        }

        /// <summary>
        /// Reads the name as base 26 with A as 1, so AB gives 1 * 26 + 2 = 28; characters outside A
        /// to Z count as 0.
        /// </summary>
        public static int a(String columnName) {
            columnName = columnName.ToUpper();
            int length = columnName.Length;
            int p = 0;
            int result = 0;
            while (p < columnName.Length) {
                result += LetterIndex(columnName[p]) * (int)Math.Pow(26, (length - (p + 1)));
                p++;
            }
            return result;
        }

        private static int LetterIndex(char letter) {
            for (int p = 0;p < Letters.Length;p++) {
                if (letter == Letters[p]) {
                    return p + 1;
                }
            }
            return 0;
        }

        private static String Letter(int i) {
            return string.Concat(Letters[i]);
        }

        /// <summary>
        /// Inverse of a for positive numbers: for 28, (27 % 26) = 1 gives B, then 27 / 26 = 1 gives
        /// A, so AB; 0 or less gives an empty string.
        /// </summary>
        public static String h(int column) {
            String result = "";
            while (column > 0) {
                result = Letter((column - 1) % 26) + result;
                column = (column - 1) / 26;
            }
            return result;
        }

        public int k() {
            return startRow;
        }

        /// <summary>
        /// G() returns the end row, while G(int) sets the start column.
        /// </summary>
        public int G() {
            return endRow;
        }

        public int c() {
            return startColumn;
        }

        public String U() {
            return startColumnName;
        }

        public int r() {
            return endColumn;
        }

        public String o() {
            return endColumnName;
        }

        public void j(int i) {
            startRow = i;
        }

        public void q(int i) {
            endRow = i;
        }

        /// <summary>
        /// Setting a column by number or by name updates both fields, so the number and the name
        /// never drift apart.
        /// </summary>
        public void G(int i) {
            startColumn = i;
            startColumnName = h(i);
        }

        public void mY(String name) {
            startColumnName = name;
            startColumn = a(name);
        }

        public void mv(int i) {
            endColumn = i;
            endColumnName = h(i);
        }

        public void ma(String name) {
            endColumnName = name;
            endColumn = a(name);
        }

        public String I() {
            return U() + k() + ':' + o() + G();
        }

        /// <summary>
        /// A start of B2 and an end of D5 give Range(address='b2:d5'); with no end name only the
        /// start cell is written.
        /// </summary>
        public String q() {
            if (o() == null) {
                return "Range(address='" + U().ToLower() + k() + "')";
            }
            return "Range(address='" + U().ToLower() + k() + ':' + o().ToLower() + G() + "')";
        }

        private static char[] Letters = new char[] {'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'};
    }
}
