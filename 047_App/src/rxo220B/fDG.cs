/*
 * Streams the cells of one worksheet part. The constructor finds the part path through the
 * workbook parser and the relationships parser. As the XML helper fires UB and UV, they track the
 * current row, column, type and style, gather value text into the base buffer, and store an rE
 * record each time a c element closes. O hands out those records one by one and pulls more XML
 * through m.JJZ when they run out. The accessors read the record that O selected and throw until
 * one exists.
 */
using System;


using rxo220B.Utilities;

namespace rxo220B {
    ///
    /// This class provides the parser for worksheet (named sheetN.xml) xml file.
    /// xl/worksheets/sheet1.xml
    ///
    internal class fDG : fDC {

        ///
        /// Container of default cell style
        ///
        private string cellType = null;
        private string cellStyle = null;
        /// <summary>
        /// Set from the ref attribute of a dimension element and null until one is seen, which is
        /// what u checks to decide whether to keep parsing.
        /// </summary>
        private string dimension = null;
        /// <summary>
        /// Indexed by zero-based column, each slot holds the boxed cellXfs index taken from a col
        /// element's style attribute. It is read for numeric cells that have no s attribute of
        /// their own, and by F.
        /// </summary>
        private RoC columnStyles;

        ///
        /// sheetName this const string define the sheet name
        ///
        private string sheetName;

        ///
        /// Current Row number
        ///
        private int row = -1;

        ///
        /// Current Columns number
        ///
        private int column = -1;

        ///
        /// cell info list
        ///
        private RoC cells = new RoC();

        ///
        /// Cell container reference
        ///
        private fDG.rE currentCell = null;

        ///
        /// index for next cell
        ///
        private int cellIndex = -1;

        ///
        /// Phonetic run
        ///
        private int phoneticRun = 0;

        ///
        /// Sheet information data container
        ///
        /// @param xlsManager
        /// @param objParser
        /// @param sheetIdStr
        /// @param wBookParser
        /// @param relsParser
        ///
        /// @throws Exception
        ///
        public fDG(fbu xlsManager, object objParser, string sheetIdStr, fDx wBookParser, fDY relsParser) : base(xlsManager, objParser) {
            // The workbook parser looks sheetIdStr up as a sheet name and throws fkZ 553 when it
            // is empty or unknown; the relationships parser then turns the relation id into the
            // part path and also throws when it has no entry for it.
            string t = ResolveSheetTarget(sheetIdStr, wBookParser, relsParser);

            this.m.JJd(t);

            columnStyles = new RoC();
            sheetName = sheetIdStr;
        }

        ///
        /// Read next cell information
        ///
        public bool O() {
            cellIndex++;
            if (cellIndex < this.cells.Y()) { // has next and return.
                currentCell = (fDG.rE) this.cells.t(cellIndex);
                return (true);
            } else { // Read next row:
                // A new list drops the records already handed out, and cellIndex 0 points at the
                // first record that the following parse steps store.
                cells = new RoC();
                ///
                /// fetch another row data if existing.
                ///
                cellIndex = 0;
                // Keeps driving the parse through m.JJZ while nothing has been stored. The loop
                // ends when a closing c adds a record or JJZ returns false, so cells whose value
                // text was empty never end it.
                while (this.cells.Y() <= 0 && this.m.JJZ()) { // do nothing
                }
                if (this.cells.Y() > 0) {
                    currentCell = (fDG.rE) this.cells.t(cellIndex);
                    return (true);
                } else {
                    currentCell = null;
                    return (false);
                }
            }
        }

        public string R() {
            string result = sheetName;
            return result;
        }

        ///
        /// return current cell's column
        ///
        /// @return the column number
        ///
        public int l() {
            EnsureCurrentCell();
            int result = currentCell.b;
            return result;
        }

        ///
        /// return current cell's row
        ///
        /// @return the row number
        ///
        public int X() {
            EnsureCurrentCell();
            int r = currentCell.R;
            return r;
        }

        ///
        /// return current cell type
        ///
        public string D(fDa styles) {
            EnsureCurrentCell();
            // Only numeric cells can be reported as "date". The format comes from the cell's own
            // style index, falling back to cellXfs entry 0 when that index cannot be used, or from
            // its column's style when the cell has no s attribute.
            if ("n".Equals(currentCell.D)) {
                string formatString = null;
                if (!pEG.ry(currentCell.j)) {
                    try {
                        formatString = styles.G(pEG.Do(currentCell.j, 0));
                    }
                    catch (Exception) {
                        formatString = styles.G(0);
                    }
                }
                else {
                    if (currentCell.b < columnStyles.Y()) {
                        object fmtStrObj = columnStyles.h(currentCell.b);
                        if(fmtStrObj!=null){
                            formatString = styles.G((int) fmtStrObj);
                        }
                    }
                }
                // For example, a cell with no t attribute (stored as "n") whose style resolves to
                // a format string that fbE.xF accepts is reported as "date"; every other case
                // returns the stored type unchanged.
                if (!pEG.ry(formatString) && fbE.xF(formatString)) {
                    return "date";
                }
            }
            return currentCell.D;
        }

        ///
        /// Return value
        ///
        /// @return
        ///
        public string j(fDm sharedStrings) {
            EnsureCurrentCell();
            // For "s" cells the stored text is an index into the shared string table. j returns
            // that entry's t field while Y returns its A() form, and an unusable index falls back
            // to entry 0.
            if ("s".Equals(currentCell.D) && !pEG.ry(currentCell.a)) {
                try {
                    return sharedStrings.N(pEG.Do(currentCell.a, 0));
                }
                catch (Exception) {
                    return sharedStrings.N(0);
                }
            }
            return currentCell.a;
        }

        ///
        /// Return the formatted value
        ///
        /// @return
        ///
        public string Y(fDm sharedStrings) {
            EnsureCurrentCell();
            if ("s".Equals(currentCell.D) && !pEG.ry(currentCell.a)) {
                try {
                    return sharedStrings.A(pEG.Do(currentCell.a, 0));
                }
                catch (Exception) {
                    return sharedStrings.A(0);
                }
            }
            return currentCell.a;
        }

        ///
        /// fire start element
        /// @param name The element's qname.
        ///
        public override void UB(string name, bool containAttributes) {
            if (name.Equals("row")) {
                try {
                    // The r attribute is one-based, so r="5" leaves row at 4; any parse failure is
                    // rethrown wrapped in fkZ.
                    row = pEG.Do(hkl.VO("r"), 0) - 1;
                }
                catch (Exception e) {
                    throw new fkZ(e);
                }
                return;
            }
            if (name.Equals("c")) {
                // Clearing the buffer here keeps text from the previous cell out of this one. A
                // missing t attribute means the cell is stored with type "n".
                V.Y(0);
                column = fbE.A(hkl.VO("r"));
                cellType = hkl.VO("t");
                if (pEG.ry(cellType)) {
                    cellType = "n";
                }
                cellStyle = hkl.VO("s");
                return;
            }
            ///
            /// Read value
            ///
            if (name.Equals("v")) {
                q = true;
                return;
            }

            if (name.Equals("dimension")) {
                dimension = hkl.VO("ref");
                return;
            }
            if (name.Equals("col")) {
                string styleValue = hkl.VO("style");
                string cMinValue = hkl.VO("min");
                string cMaxValue = hkl.VO("max");
                // min and max are one-based and inclusive. They are clamped to 1..16384 and mapped
                // to zero-based slots, so min="2" max="4" style="3" writes 3 into slots 1, 2 and
                // 3.
                if (!styleValue.Equals("") && !cMinValue.Equals("") && !cMaxValue.Equals("")) {
                    // a worksheet has at most 16384 columns (indexes 0 to 16383)
                    int max = Math.Min(int.Parse(cMaxValue), 16384);
                    int min = Math.Max(int.Parse(cMinValue), 1);
                    int style = int.Parse(styleValue);
                    for (int i = min - 1; i < max; i++) {
                        fbE.e(this.columnStyles, i);
                        this.columnStyles.R(((object) style), i);
                    }
                }
                return;
            }
            // Text inside a phonetic run is not collected, so t elements under rPh add nothing to
            // the cell value.
            if (name.Equals("rPh")) {
                phoneticRun = 1;
                return;
            }
            if (name.Equals("t") && phoneticRun != 1) {
                q = true;
                return;
            }
            if (name.Equals("extLst")) {
                q = true;
                return;
            }
        }

        ///
        /// fire end element
        ///
        /// @param name The element's qname.
        ///
        public override void UV(string name, bool containAttributes) {
            if (name.Equals("v") || name.Equals("t") || name.Equals("extLst")) {
                q = false;
                return;
            }
            if (name.Equals("rPh")) {
                phoneticRun = 0;
                return;
            }
            if (name.Equals("c")) {
                // A record is stored only when some value text was collected, so a cell without a
                // value produces nothing for O to return. The resets below run either way.
                if (V.q() > 0) {
                    fDG.rE p = new fDG.rE();
                    p.R = row;
                    p.b = column;
                    p.a = fbE.xR(V.ToString());
                    p.D = cellType;
                    p.j = cellStyle;
                    this.cells.Add(p);
                }
                phoneticRun = 0;
                cellStyle = null;
                cellType = null;
            }
        }

        ///
        /// Get the sheet's dimension.
        ///
        /// @return
        /// @throws Exception
        ///
        public string u() {
            while (dimension == null && this.m.JJZ()) {
                // do nothing
            }
            return (dimension);
        }

        public string F(int columnIndex, fDa styles) {
            // columnStyles is cellStyle information
            if (columnIndex < columnStyles.Y()) {
                object fmtStrObj = columnStyles.h(columnIndex);
                if (fmtStrObj != null) {
                    string formartStr = styles.G((int) fmtStrObj);
                    return fbE.xP(formartStr);
                }
            }
            return null;
        }

        private void EnsureCurrentCell() {
            if (currentCell == null) {
                throw new fkZ(551, "CurrentCell is null, please read first");
            }
        }

        private string ResolveSheetTarget(string sheetIdStr, fDx wBookParser, fDY relsParser) {
            string sheetTarget = wBookParser.k(sheetIdStr);
            if (pEG.ry(sheetTarget)) {
                throw new fkZ(553, "The sheetId could not be found in workbook: " + sheetIdStr + ".");
            }
            string result = relsParser.F(sheetTarget);
            return result;
        }

        #region Nested Class
        /// <summary>
        /// One stored cell: R is the zero-based row, b the column from fbE.A, a the value text
        /// after fbE.xR, D the type and j the style index text.
        /// </summary>
        internal sealed class rE {
            public int R;
            public int b;
            public string a;
            public string D;
            public string j;
        }
        #endregion
    }
}
