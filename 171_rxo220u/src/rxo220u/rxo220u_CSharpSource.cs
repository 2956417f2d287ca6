/*
 * Reads cells out of a spreadsheet document and turns them into typed text and paged result rows.
 * SkX opens the document from a path or a stream, selects a sheet, and then moves a cursor only
 * forward to the requested row and column, converting each raw value through the SkM helpers. Skt
 * runs a fetch command that walks rows from a sheet reader, skips leading rows, fills a column map
 * and stops after each page with a continuation key built by SkI. Skh translates error
 * descriptions for one driver, and Skn carries the options that SkX reads.
 */
namespace rxo220u
{
    using System;
    using System.IO;
    using System.Globalization;

    /// <summary>
    /// Forward-only, read-only cell reader over a WXd document; tL must be called before any sheet
    /// or cell call, and every write-style member either throws Af or does nothing.
    /// </summary>
    class SkX : Skd, SkV {
        /// <summary>
        /// Results of V: FOUND means the cursor sits on the target cell, END means the document ran
        /// out, PASSED means the cursor is already beyond it.
        /// </summary>
        private static int FOUND = 1;
        private static int END = 2;
        private static int PASSED = 3;
        private WXd doc;
        private Skn options;
        /// <summary>
        /// True when options.R is -1; tN then asks the document for the type at the current column
        /// instead of its stored type.
        /// </summary>
        private bool autoType;
        private string currentSheet;
        private bool use1904;
        /// <summary>
        /// Target cell set by Be, Br and Bv; -1 until a sheet is selected.
        /// </summary>
        private int row = -1;
        private int col = -1;
        /// <summary>
        /// Set when the document cursor cannot advance; once true, Bo and ta return null and tN
        /// returns "string".
        /// </summary>
        private bool eof = false;
        public SkX (WXd G, Skn l) {
            this.doc = G;
            this.options = l;
            this.autoType = l.R == -1;
        }

        /// <summary>
        /// Opens by the path option x when r is false, or by casting the h option to a Stream
        /// otherwise. The 1904 flag is read only after the open, because K queries the opened
        /// document.
        /// </summary>
        public void tL () {
            if (this.options.r == false) {
                this.doc.C(this.options.x);
            } else {
                this.doc.T((Stream) this.options.h);
            }
            // Cached here so that every datetime conversion in Bo and ta uses the same date offset
            // mode.
            this.use1904 = this.K();
        }
        
        public void ts () {
            this.doc.j();
        }
        
        public void BH (bool f) {
            throw new Af("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.save");
        }
        
        /// <summary>
        /// Always throws, like BH, Bu and eJ.
        /// </summary>
        public void By (string name) {
            throw new Af("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.create");
        }
        
        public void Ba (string name) {
            new Af("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.delete");
        }
        
        public SZQ[] tW () {
            SZQ[] infos = null;
            return infos;
        }

        public clp<string, string> tD () {
            clp<string, string> attrs = null;
            return attrs;
        }
        
        /// <summary>
        /// Resolves a named range by passing a "NamedRange=&lt;name&gt;" key to the document's
        /// property lookup.
        /// </summary>
        public string BN (string name) {
            string id = this.doc.m("NamedRange="+name);
            return id;
        }

        public string tI () {
            string info = this.doc.m("Dimension");
            return info;
        }
        
        /// <summary>
        /// Re-selects the sheet only when pO.QN does not match the current sheet, so asking for the
        /// same sheet again keeps the document cursor where it was. The target cell is reset to 0,0
        /// either way.
        /// </summary>
        public void Be (string id) {
            if (!pO.QN(this.currentSheet, id)) {
                this.doc.G(id);
                // Moves to the first cell; eof is set when the sheet has none.
                this.eof = !this.doc.l();
                this.currentSheet = id;
            }
            this.row = 0;
            this.col = 0;
        }
        
        /// <summary>
        /// Returns the target column index, not a count.
        /// </summary>
        public int tH () {
            int colcount = this.col;
            return colcount;
        }
        
        /// <summary>
        /// Returns the target row index, not a count.
        /// </summary>
        public int ty () {
            int rowcount = this.row;
            return rowcount;
        }
        
        /// <summary>
        /// Reads the target cell and converts it to the requested type. Because V never moves
        /// backwards, cells must be asked for in row-major order; an earlier cell comes back as
        /// PASSED and is treated as missing.
        /// </summary>
        public string Bo (string type) {
            if (!this.eof) {
                string result = null;
                int pos = this.V(this.row, this.col);
                if (pos == END) {
                    this.eof = true;
                } else if (pos == FOUND) {
                    result = this.doc.b();
                }
                // A missing cell becomes "" only when options.dpd is set; otherwise it stays null.
                // An empty cell becomes null only when options.w is set.
                if (result == null) {
                    if (this.options.dpd) {
                        result = "";
                    }
                } else {
                    if (result.Equals("")) {
                        if (this.options.w) {
                            result = null;
                        }
                    } else {
                        // For example, type "bool" with a raw value "0" returns "FALSE", and
                        // "datetime" with a serial number returns formatted text.
                        result = SkM.R(result, type, this.use1904, CultureInfo.InvariantCulture);
                    }
                }
                return result;
            } else {
                return null;
            }
        }
        
        /// <summary>
        /// Same as Bo, but it reads the value through doc.n() and always converts it as "string",
        /// so only the _xHHHH_ unescaping in SkM applies.
        /// </summary>
        public string ta () {
            if (!this.eof) {
                string t = null;
                int pos = this.V(this.row, this.col);
                if (pos == END) {
                    this.eof = true;
                } else if (pos == FOUND) {
                    t = this.doc.n();
                }
                if (t == null) {
                    if (this.options.dpd) {
                        t = "";
                    }
                } else {
                    if (t.Equals("")) {
                        if (this.options.w) {
                            t = null;
                        }
                    } else {
                        t = SkM.R(t, "string", this.use1904, CultureInfo.InvariantCulture);
                    }
                }
                return t;
            } else {
                return null;
            }
        }
        
        /// <summary>
        /// Reports the type name of the target cell through SkM.m. When it reaches the end, it sets
        /// eof and still returns "string".
        /// </summary>
        public string tN () {
            if (!this.eof) {
                int pos = this.V(this.row, this.col);
                if (pos== END) {
                    this.eof = true;
                } else if (pos == FOUND) {
                    // With autoType, the type is looked up for the cursor's current column;
                    // otherwise the document's own type for the cell is used.
                    return SkM.m(this.autoType ? this.doc.n(this.doc.A()) : this.doc.i());
                } else {
                    return "string";
                }
            }
            return "string";
        }
        
        /// <summary>
        /// Only stores the target row; the document cursor moves later, when a value is read.
        /// </summary>
        public void Br (int rowid) {
            if (rowid != this.row) {
                this.row = rowid;
            }
        }
        
        public void Bv (int colid) {
            if (colid != this.col) {
                this.col = colid;
            }
        }
        
        public void Bu (string val) {
            throw new Af("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.setCellValue");
        }
        
        public void Bk (string type) {
            new Af("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.setCellType");
        }
        
        public void BM (string formula) {
            new Af("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.setCellFormula");
        }
        
        public void BJ (string format) {
            new Af("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.setColFormat");
        }
        
        public void te () {
            new Af("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.recalculate");
        }
        
        public void eJ (int irowp, int irowc) {
            throw new Af("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.insertRows");
        }
        
        public void eF (int icolp, int icolc) {
            new Af("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.insertColumns");
        }
        
        public void ec (int drowp, int drowc) {
            new Af("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.deleteRows");
        }
        
        public void eB (int dcolp, int dcolc) {
            new Af("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.deleteColumns");
        }
        
        /// <summary>
        /// Reads the "Use1904" document property; pO.QH falls back to false when it does not supply
        /// a flag.
        /// </summary>
        public bool K () {
            bool k = pO.QH(this.doc.m("Use1904"), false);
            return k;
        }

        /// <summary>
        /// Logs only when options.P is not empty; eid is not used.
        /// </summary>
        public void eP (int eid, string errmsg) {
            if (!pO.YF(this.options.P)) {
                An log = An.f(this.options.P);
                log.G(1, "Error: {0}", new string[1] {errmsg});
            }
        }
        
        /*Private methods*/

        private int V (int i, int j) {
            // Walks the document cursor forward until it reaches or goes past cell (i, j),
            // comparing row first and then column, so it relies on cells arriving in row-major
            // order. Example: target (2,1) with the cursor at (1,5) advances; at (2,1) it returns
            // FOUND; at (2,3) it returns PASSED without moving.
            int a, b;
            while (true) {
                a = this.doc.w();
                b = this.doc.A();
                if ((a > i) || ((a == i) && (b > j))) {
                    return PASSED;
                }
                if ((a == i) && (b == j)) {
                    return FOUND;
                }
                // When l() fails, the loop ends and END is returned, so the caller sets eof.
                if (!this.doc.l()) {
                    break;
                }
            }
            return END;
        }
    }

    /// <summary>
    /// Localized error messages for this driver, shared through the static doz instance.
    /// </summary>
    class Skh : Y {
        public static Skh doz = new Skh();
        private clp<string, string> descriptions = null;

        /**
        * Initializes the descriptions for this driver.
        */
        protected Skh () {
            // Keys are the English descriptions used when raising Af. Entries with a null or empty
            // value make L return the key unchanged.
            this.descriptions = new clp<string, string>();
            this.descriptions.HJ("You must specify a sheet", "シートを指定する必要があります");
            this.descriptions.HJ("The RowId [{0}] is invalid.", "無効なRowID[{0}]が見つかりました。");
            this.descriptions.HJ("This Excel file version is not supported.", "このバージョンのファイルはサポートされていません。");
            this.descriptions.HJ("The handle was not specified.", "接続IDを指定する必要があります。");
            this.descriptions.HJ("No cells specified", "\"excelUpdateRow\"で属性\"cell#\"が必要です。");
            this.descriptions.HJ("The cells and values must match.", "セルと値が一致する必要があります。");
            this.descriptions.HJ("Sheet is invalid: {0}", "シートは無効です：{0}");
            this.descriptions.HJ("The cell name cannot be null", "セル名をnullにすることはできません");
            this.descriptions.HJ("File exists and overwrite was set to false.", "ファイルが存在し、上書きがfalseに設定されました。");
            this.descriptions.HJ("The row count to delete from the document was not a positive integer.", "ドキュメントから削除する行数には、正の値を指定する必要があります。");
            this.descriptions.HJ("Enable SupportEnhancedSQL to support queries.", "クエリーをサポートするには、SupportEnhancedSQLを有効にしてください。");
            this.descriptions.HJ("The operation to execute was not specified.", "executeOperationに対して操作が指定されていませんでした。");
            this.descriptions.HJ("The operation [{0}] is not supported.", "操作[{0}]はサポートされていません。");
            this.descriptions.HJ("You must specify an Excel file: Set the URI property to an .xlsx file.", "接続するExcelファイルを指定する必要があります。");
            this.descriptions.HJ("Test connection failed: {0}", "接続テストに失敗しました:{0}");
            this.descriptions.HJ("The stream data could not be modified", null);
            this.descriptions.HJ("The creating ExcelDoc action failed", null);
            this.descriptions.HJ("The retrieving columns operation failed.", null);
            this.descriptions.HJ("The open operation failed.", null);
            this.descriptions.HJ("The stream data could not be reopen.", null);
            this.descriptions.HJ("The cell[{0}:{1}] could not be accessed. Please use the Doc Mode.", null);
            this.descriptions.HJ("The \"{0}\" method is not supported.", null);
            this.descriptions.HJ("The \"{0}\" columnName is invalid.", null);
            this.descriptions.HJ("The selected range is out of the index.", "The selected range is out of the index.");
            this.descriptions.HJ("The \"{0}\" sheet already exists.", "The \"{0}\" sheet already exists.");
            this.descriptions.HJ("The \"{0}\" sheet does not exist", "The \"{0}\" sheet does not exist");
            this.descriptions.HJ("Error parsing {0} value [{1}].", "Error parsing {0} value [{1}].");
            this.descriptions.HJ("Downloading the excel file failed. Error: {0}", "Downloading the excel file failed. Error: {0}");
            this.descriptions.HJ("The value \"{0}\" is not supported in the URI.", "The value \"{0}\" is not supported in the ProviderExcel.");
        }
        
        /// <summary>
        /// Swaps descr for its mapped text only when driver equals pJ.E and the map holds a
        /// non-empty entry; any other driver, or a missing key, gets descr back as given.
        /// </summary>
        public string L (string driver, string descr) {
            string result = descr;
            if (driver.Equals(pJ.E)) {
                string res = this.descriptions.m(descr);
                if (!pO.YF(res)) {
                    result = res;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Builds the exception through pJ.f with this class's singleton, so its message can go
        /// through L.
        /// </summary>
        public static Af Y (string errorcode, string descr, params object[] args) {
            Af ex = pJ.f(Skh.doz, errorcode, descr, args);
            return ex;
        }
    }

    /// <summary>
    /// Plain option holder read by SkX and filled elsewhere.
    /// </summary>
    class Skn {
        public bool e;

        public bool G;

        /// <summary>
        /// In SkX, false opens the document by the path in x; true opens it from the stream in h.
        /// </summary>
        public bool r;

        public bool f;

        /// <summary>
        /// In SkX, -1 switches tN to per-column type lookup.
        /// </summary>
        public int R;

        public string t;

        public string x;

        /// <summary>
        /// In SkX, a non-empty value is passed to An.f to get the logger in eP.
        /// </summary>
        public string P;

        public string F;

        public CultureInfo d;

        public clp<string, bool> l;

        public clp<string, string> dpb;

        public object h;

        public string dpc;

        /// <summary>
        /// In SkX, turns empty cell values into null.
        /// </summary>
        public bool w;

        /// <summary>
        /// In SkX, turns missing cells into "".
        /// </summary>
        public bool dpd;

        public bool dpe;

        public bool k;

        public string[] j;

        public Skn () {
        }
    }

    /// <summary>
    /// Static helpers for cell names, Excel serial dates, type names and value text.
    /// </summary>
    class SkM {
        private static long epochTicks = 621355968000000000;
        private static long ticksPerMillisecond = 10000;

        private static cuM dateFormatter = new cuM("yyyy-MM-dd'T'HH:mm:ss.S");

        /// <summary>
        /// Converts column letters to a zero-based index in base 26, with A as digit 1. Example
        /// "AB": n = 0*26+0+1 = 1, then 1*26+1+1 = 28, and the final decrement gives 27. Only
        /// uppercase A to Z map correctly.
        /// </summary>
        public static int G (string excelName) {
            int n = 0;
            int j = 0;
            while (j < excelName.Length) {
                n = ((n * 26) + (excelName [j] - 0x041)) + 1; //0x041 = 'A'
                j++;
            }
            n--;
            return n;
        }
        
        /// <summary>
        /// Reverse of G. Example 27: i becomes 28, idx = 28 % 26 = 2 gives 'B', i = (28-2)/26 = 1,
        /// idx = 1 gives 'A', and each letter is put in front of the ones before it, giving "AB".
        /// Remainder 0 is treated as 26, which makes Z.
        /// </summary>
        public static string A (int i) {
            ckS buf = new ckS();
            i++;
            int idx = 0;
            while (i > 0) {
                idx = i % 26;
                idx = ((idx == 0) ? 26: idx);
                i = ((i - idx) / 26);
                buf.No(0, ("" + ((char) ((0x041 + idx) - 1)))); //0x041 = 'A'
            }
            return buf.ToString();
        }
        
        /// <summary>
        /// Parses a cell name such as "B3" into one long. The leading letters, either case, go into
        /// the low 32 bits as a zero-based index. Later digits go into the high 32 bits minus one,
        /// and non-digits there are skipped. "B3" gives row = 1 and col = 2, so the result is (2
        /// &lt;&lt; 32) | 1.
        /// </summary>
        public static long i (string excelName) {
            int row = 0;
            int col = 0;
            int k = 0;
            while (k < excelName.Length) {
                int ch = excelName [k];
                if ((ch >= 0x61) && (ch <= 0x7A)) {
                    row = ((row * 26)+((ch - 0x61) + 1));
                } else {
                    if ((ch >= 0x041) && (ch <= 0x05A)) {
                        row = ((row * 26) + ((ch - 0x041) + 1));
                    } else {
                        break;
                    }
                }
                k++;
            }
            row--;
            while (k < excelName.Length) {
                int rh = excelName [k];
                k++;
                if ((rh >= 0x30) && (rh <= 0x39)) {
                    col = ((col * 10) + (rh - 0x30));
                }
            }
            col--;
            long r = ((col & 0xFFFFFFFFL) << 32 | (row & 0xFFFFFFFFL));
            return r;
        }

        /*Methods to transform Excel data types to & from general types.*/

        public static DateTime f (double serialdate, bool offsetmode) {
            // Serials above this bound map straight to DateTime.MaxValue.
            if (serialdate > 2958465.99) {
                return DateTime.MaxValue;
            } else {
                // offsetmode comes from the document's Use1904 flag and shifts the serial by 1462
                // days before conversion.
                if (offsetmode) {
                    serialdate += 1462;
                }
                // Serials below 60 are moved up one day, so with offsetmode false a serial of 30
                // is converted as 31.
                if (serialdate < 60) {
                    serialdate++;
                }
                return SkM.h(serialdate);
            }
        }
        
        /// <summary>
        /// Parses with NumberStyles.Any and the invariant culture, and writes into vald[0] so that
        /// the result flag and the value both come back.
        /// </summary>
        public static bool A (string val, double[] vald) {
            bool q = double.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out vald[0]);
            return q;
        }

        /// <summary>
        /// Turns a serial day count into a DateTime. It rounds days * 86400000 to whole
        /// milliseconds, half away from zero, then adds the 693593-day base and scales to ticks.
        /// Example 1.5: 129600000 ms plus the base, times 10000.
        /// </summary>
        public static DateTime h (double serialdate) {
            int SECONDSPERDAY = 86400000;
            long TICKSPERMILLISECOND = 10000;
            long TICKSPERDAY = 864000000000;
            int DAYSTOEXCELEPOCH = 693593;
            
            long diff = (((long) DAYSTOEXCELEPOCH) * TICKSPERDAY);
            long millis = ((long) ((serialdate * SECONDSPERDAY) + (serialdate >= 0 ? 0.5: -0.5)));
            // A negative value has its part within a day mirrored: -0.25 days is -21600000 ms, the
            // remainder is the same, and subtracting it twice gives +21600000 before the base is
            // added.
            if (millis < 0) {
                millis -= ((millis % SECONDSPERDAY) * 2);
            }
            millis += (diff / TICKSPERMILLISECOND);
            millis *= TICKSPERMILLISECOND;
            return new DateTime(millis);
        }
        
        /// <summary>
        /// Maps cell type codes to type names: "date" to datetime, "n" to double, "b" to bool;
        /// null, empty, "e" and anything else give "string".
        /// </summary>
        public static string m (string type) {
            if (pO.YF(type)) {
                return "string";
            } else {
                if (type.Equals("date")) {
                    return "datetime";
                } else {
                    if (type.Equals("n")) {
                        return "double";
                    } else {
                        if (type.Equals("b")) {
                            return "bool";
                        } else {
                            if (type.Equals("e")) {
                                return "string";
                            } else {
                                return "string";
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Maps a numeric cell type to a type name; 1 depends on isdatetime, 6 is always datetime,
        /// and unknown codes fall back to "string".
        /// </summary>
        public static string G (int type, bool isdatetime) {
            switch (type) {
                case 0: {
                    return "string";
                }
                case 1: {
                    return ((isdatetime) ? "datetime" : "double");
                }
                case 2: {
                    return "bool";
                }
                case 3: {
                    return "string";
                }
                case 4: {
                    return "string";
                }
                case 6: {
                    return "datetime";
                }
                default: {
                    return "string";
                }
            }
        }
        
        /// <summary>
        /// Reverse of G: double and datetime give 1, bool gives 2, and everything else, including
        /// empty, gives 0.
        /// </summary>
        public static int R (string type) {
            if (pO.YF(type)) {
                return 0;
            } else {
                if ((pO.QN(type, "double")) || (pO.QN(type, "datetime"))) {
                    return 1;
                } else {
                    if (pO.QN(type, "bool")) {
                        return 2;
                    } else {
                        return 0;
                    }
                }
            }
        }
        
        /// <summary>
        /// Re-renders text that parses as a number using the culture's number format; other text is
        /// returned as is.
        /// </summary>
        public static string S (string val, CultureInfo culture) {
            double[] valf = new double[1];
            bool isnum = SkM.A(val, valf);
            if (isnum) {
                return valf[0].ToString((String) null, culture.NumberFormat);
            } else {
                return val;
            }
        }
        
        /// <summary>
        /// Converts raw cell text for the requested type. Numbers that fail to parse come back
        /// unchanged.
        /// </summary>
        public static string R (string val, string type, bool offsetmode, CultureInfo culture) {
            double[] valf = new double[1];
            if (pO.QN(type, "double")) {
                bool isnum = SkM.A(val, valf);
                if (isnum) {
                    return valf[0].ToString((String) null, culture.NumberFormat);
                } else {
                    return val;
                }
            } else {
                if (pO.QN(type, "bool")) {
                    // Only the exact text "0" is false, so "", "1" or "abc" all give "TRUE".
                    if (val.Equals("0")) {
                        return "FALSE";
                    } else {
                        return "TRUE";
                    }
                } else {
                    if (pO.QN(type, "datetime")) {
                        bool isnum = SkM.A(val, valf);
                        if (isnum) {
                            DateTime cal = SkM.f(((double) valf[0]), offsetmode);
                            return SkM.dateFormatter.V(cal);
                        } else {
                            return val;
                        }
                    } else {
                        // Any other type, including "string", goes through the _xHHHH_ unescaping
                        // in K.
                        return SkM.K(val);
                    }
                }
            }
        }
        
        /// <summary>
        /// Fills a sheet descriptor from a fallback: when sheet.C() is true, the fallback replaces
        /// it entirely; otherwise each of k, q, s and m that is negative is copied from sheetall.
        /// The returned object may be either argument.
        /// </summary>
        public static Skc Y (Skc sheet, Skc sheetall) {
            if (sheet.C()) {
                sheet = sheetall;
            } else {
                if (sheet.k < 0) {
                    sheet.k = sheetall.k;
                }
                if (sheet.q < 0) {
                    sheet.q = sheetall.q;
                }
                if (sheet.s < 0) {
                    sheet.s = sheetall.s;
                }
                if (sheet.m < 0) {
                    sheet.m = sheetall.m;
                }
            }
            return sheet;
        }
        
        /// <summary>
        /// Null stays null; anything else is turned to text and trimmed.
        /// </summary>
        public static string S (object t) {
            if (t == null) {
                return null;
            } else {
                return t.ToString().Trim();
            }
        }
        
        /*Private methods*/

        private static string K (string val) {
            // Replaces _xHHHH_ sequences with the character for the hex code. Example "a_x0041_b":
            // the escape opens at index 2, the closing underscore at index 7 is 5 past it, starts
            // with 'x' and holds four hex digits, giving "aAb".
            if (val == null) {
                return val;
            } else {
                bool inEscape = false;
                int escStart = -1;
                ckS buf = new ckS();
                int j = 0;
                while (j < val.Length) {
                    char c = val [j];
                    switch (c) {
                        case '_': {
                            if (inEscape) {
                                bool decoded = false;
                                // Anything else between underscores is copied back literally:
                                // "a_bc_d" stays "a_bc_d". The closing underscore is used up, so a
                                // following underscore opens a new escape.
                                if ((((j - escStart) == 5) && (val [escStart] == 'x')) && ((j - (escStart + 1)) == 4)) {
                                    try {
                                        string hex = val.Substring((escStart + 1), (j - (escStart + 1)));
                                        long num = int.Parse(hex, NumberStyles.HexNumber);
                                        buf.Mg((char) num);
                                        inEscape = false;
                                        decoded = true;
                                    } catch (Exception) {
                                    }
                                }
                                if (!decoded) {
                                    inEscape = false;
                                    buf.Mg("_");
                                    buf.Mg(val.Substring(escStart, (j - escStart)));
                                    buf.Mg("_");
                                }
                            } else {
                                inEscape = true;
                                escStart = j + 1;
                            }
                            break;
                        }
                        default: {
                            if (inEscape == false) {
                                buf.Mg(c);
                            }
                            break;
                        }
                    }
                    j++;
                }
                // An unclosed escape at the end is written back with its opening underscore, so
                // "a_bc" stays "a_bc".
                if (inEscape == true) {
                    buf.Mg("_");
                    buf.Mg(val.Substring(escStart, (val.Length - escStart)));
                }
                return buf.ToString();
            }
        }
        
        /// <summary>
        /// Throws Af when the command property is missing or empty.
        /// </summary>
        public static void b (string prop, cef cmdProps) {
            if (pO.YF(cmdProps.kc(prop))) {
                throw new Af("CoreException", "A value must be specified for [" + prop + "]");
            }
        }
        
        public static void V (string prop, cOA procProps) {
            if (pO.YF(procProps.MH(prop))) {
                throw new Af("CoreException", "A value must be specified for [" + prop + "]");
            }
        }

        /// <summary>
        /// Throws Af when the procedure property reads as 0.
        /// </summary>
        public static void C (string prop, cOA procProps) {
            if (procProps.My(prop) == 0) {
                throw new Af("CoreException", "A value must be specified for [" + prop + "]");
            }
        }
    }
    
    /// <summary>
    /// Fetch command that streams rows of one sheet into the command's result and pages them with a
    /// "rows@next" key.
    /// </summary>
    class Skt : SkS, fV {

        public string yg () {
            return "";
        }

        /// <summary>
        /// Reads connection and command options, opens a sheet reader and copies rows into a result
        /// map whose slot 0 is "rowid" and whose slots 1..n are the internal columns. It returns
        /// after pageSize rows, storing where to resume.
        /// </summary>
        public void HQ (cef cmDef) {
            Xl conn = (Xl) cmDef.kX("connection");
            WYM excelDoc = null;
            try {
                excelDoc = SkS.dou.R(conn.DJ("_userconnection"), cmDef);
            } catch (Exception e) {
                throw new Af("FastGet", pO.Fh(e));
            }
            SkM.b("sheet", cmDef);
            string sheetName = cmDef.kc("sheet");
            string[] nullvalues = pO.bH(cmDef.kc("nullvalues"), ',');
            bool hasheader = pO.QH(conn.DJ("Header"), true);
            // Set when emptyvaluemode is "readasnull": empty-string cells are left unset instead
            // of written as "".
            bool ignoresheet = pO.QN(conn.DJ("emptyvaluemode"), "readasnull");
            // Set when nullvaluemode is "readasempty": null cells and listed null values are
            // written as "".
            bool ingoreheader = pO.QN(conn.DJ("nullvaluemode"), "readasempty");
            bool displayemptyrow = pO.QH(conn.DJ("showemptyrows"), false);
            bool ignorecalcerror = pO.QH(conn.DJ("ignorecalcerror"), false);
            bool includeCustomFormat = pO.QH(cmDef.kc("includecustomnames"), true);
            string assignedDim = pO.Qf(conn.DJ("Dimension"), excelDoc.G(sheetName));
            string nextRows = cmDef.kc("rows@next");
            // Rows to skip. It adds skipTop, the query offset when it is not -1, and one for a
            // header row. Example: skipTop 2, offset 5 and a header give 8.
            int startshift = pO.Qw(conn.DJ("skipTop"), 0);
            string queryid = (string) cmDef.kX("queryid");
            JMV queryDef = (JMV) cmDef.kX("query");
            int maxRows = (-1);
            int minRow;
            WYu sc;
            try {
                // A row limit is taken from the query only when oZ() is null; -1 means no limit.
                if (queryDef.E().oZ() == null) {
                    maxRows = queryDef.E().x();
                }
                if (queryDef.E().n() != (-1)) {
                    startshift += queryDef.E().n();
                }
                if (hasheader) {
                    startshift++;
                }
                if (includeCustomFormat) {
                    string cc = excelDoc.tI(sheetName);
                    if (cc != null) {
                        sheetName = cc;
                    }
                }
                WJJ londo = new WJJ();
                londo.r = ignorecalcerror;
                // With showemptyrows, the limit and the skip go to the reader itself and are then
                // cleared here, so they are not applied twice. Otherwise the reader gets no limit
                // and the skip is applied in the loop below.
                if (displayemptyrow) {
                    sc = excelDoc.w(queryid, sheetName, maxRows, startshift, assignedDim, londo);
                    startshift = 0;
                    maxRows = (-1);
                } else {
                    sc = excelDoc.w(queryid, sheetName, (-1), 0, assignedDim, londo);
                    // A non-empty continuation key means this call resumes a page, so the leading
                    // rows are not skipped again.
                    if (!pO.YF(nextRows)) {
                        startshift = 0;
                    }
                }
            } catch (Exception e) {
                throw new Af("FastGet", pO.Fh(e));
            }
            int pageSize = pO.Qw(cmDef.kc("PageSize"), 2048);
            string refKeys = cmDef.kc("rows@next");
            // sc.tg() is called only on the first page, not on a continuation.
            if (pO.YF(refKeys)) {
                try {
                    sc.tg();
                } catch (Exception e) {
                    throw new Af("FastGet", pO.Fh(e));
                }
            }
            minRow = 0;
            WYd header = sc.tP();
            // Rows numbered below the header's j are dropped in the loop.
            if (header != null) {
                minRow = header.j;
            }
            string[] cols = pO.bE(cmDef.kc("internalcolumns"), ";");
            int[] innerColumns = new int[cols.Length];
            for (int j = 0; j < innerColumns.Length; j++) {
                string colIndex = cols[j];
                innerColumns[j] = WJS.b(colIndex);
            }
            cOA cm = cmDef.Jg();
            cm.Mo(true);
            cut rm = new cut();
            int x;
            int lasid = 0;
            int warpid = 1;
            // Column names get result slots 1..n, because warpid shifts them past the rowid slot
            // 0.
            for (x = 0; x < cols.Length; x++) {
                string name = cols [x];
                rm.E(name, (object) (x + warpid));
            }
            rm.E("rowid", (object) lasid);
            cm.Mr(rm);
            int rowCount = 0;
            try {
                while (sc.tX()) {
                    object[] row = sc.tQ();
                    // row[0] holds the row id, which is why the column loop stops at row.Length -
                    // 1.
                    int rowid = ((int) row [lasid]);
                    if (minRow > rowid) {
                        continue;
                    }
                    // Leading rows are skipped here after the minRow check, so they are counted
                    // only among rows at or after the header.
                    if (startshift > 0) {
                        startshift--;
                        continue;
                    }
                    rowCount++;
                    cup cr = new cup(rm.G());
                    cr.V(rm.G());
                    cr.b(lasid, "" + rowid);
                    // Stays true only if every column was null, which marks the row as empty.
                    bool rowtype = true;
                    for (x = 0; (x < cols.Length) && (x < (row.Length - 1)); x++) {
                        object val = row [innerColumns [x]];
                        if (val == null) {
                            if (ingoreheader) {
                                cr.b((x + warpid), "");
                            } else {
                                continue;
                            }
                        } else {
                            if ("".Equals(val)) {
                                rowtype = false;
                                if (ignoresheet) {
                                    continue;
                                } else {
                                    cr.b((x + warpid), "");
                                }
                            } else {
                                string v = ("" + val);
                                rowtype = false;
                                // Values listed in nullvalues also mark the row as non-empty, but
                                // are written as "" only with readasempty.
                                if (pO.Qs(nullvalues, v)) {
                                    if (ingoreheader) {
                                        cr.b((x + warpid), "");
                                    }
                                } else {
                                    cr.b((x + warpid), v);
                                }
                            }
                        }
                    }
                    // Empty rows are dropped unless showemptyrows is set, and they do not count
                    // toward the page.
                    if ((rowtype) && (!(displayemptyrow))) {
                        rowCount--;
                        continue;
                    }
                    cm.Mv(cr);
                    // A full page stores "<sheet>,<rowid>" as rows@next and returns before sc.tZ()
                    // is called. The default page size is 2048.
                    if (rowCount == pageSize) {
                        SkI next = new SkI(sheetName, rowid);
                        cmDef.aa("rows@next", next.n());
                        cmDef.FL();
                        return;
                    }
                    cmDef.FL();
                    // The query's row limit stops the loop even before a page is full.
                    if ((maxRows != (-1)) && (rowCount >= maxRows)) {
                        break;
                    }
                }
                sc.tZ();
            } catch (Exception e) {
                throw new Af("FastGet", pO.Fh(e));
            }
        }
    }

    
    /// <summary>
    /// Continuation key for paged fetches: sheet name and the last row id sent.
    /// </summary>
    sealed class SkI {
        public readonly string D;
        public readonly int E;
        public SkI (string sheetName, int rowIndex) {
            this.D = sheetName;
            this.E = rowIndex;
        }
        /// <summary>
        /// Joins both parts with the "{0},{1}" pattern; for example, sheet "Data" and row 2050 give
        /// "Data,2050".
        /// </summary>
        public string n () {
            string key = pO.rr("{0},{1}", new string[] {D, ("" + E)});
            return key;
        }
    }
}
