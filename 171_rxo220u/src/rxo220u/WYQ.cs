/*
 * Reads spreadsheet data from a WYp package opened from a path or a cIZ source, with Initialize
 * loading the workbook, relationships, shared strings, styles and per-sheet table lists unless a
 * WYh cache from b() supplies them. n() opens one sheet by name and passes this instance to the
 * package as the sheet reader is created. WJ, tW, sa, tD and oH turn positions and raw cell text
 * into typed values, gather them per row, and hand each row to the WYe sink through tH. Call x()
 * and G(string) before n() for them to apply to that sheet, and Y() releases everything.
 */
using System;
using System.Globalization;
namespace rxo220u
{
    internal sealed class WYQ : WYl
    {
        public WYQ(string path, bool extendedRead)
        {
            this.extendedRead = extendedRead;
            // The package shares syncRoot, which the field initializer has already created before
            // this constructor body runs.
            this.package = new WYp(this.syncRoot);
            this.package.R(path);
            this.Initialize(null);
        }
        public WYQ(string path, WYh cache, bool extendedRead)
        {
            this.extendedRead = extendedRead;
            this.package = new WYp(this.syncRoot);
            this.package.R(path);
            this.Initialize(cache);
        }
        /// <summary>
        /// With tablesOnly, Initialize never runs, so relationships, shared strings, styles and
        /// formatCache stay null and extendedRead stays false; n() and the cell methods depend on
        /// those parts.
        /// </summary>
        public WYQ(string path, bool tablesOnly, bool loadTables)
        {
            this.package = new WYp(this.syncRoot);
            this.package.R(path);
            if (tablesOnly)
            {
                this.LoadSheetTables(loadTables);
                return;
            }
            this.Initialize(null);
        }
        public WYQ(cIZ source, bool extendedRead)
        {
            this.extendedRead = extendedRead;
            this.package = new WYp(this.syncRoot);
            this.package.C(source);
            this.Initialize(null);
        }
        /// <summary>
        /// Hands out the loaded parts so a WYQ built with the cache constructor skips reloading
        /// them. Initialize takes back workbook, relationships, shared strings and styles but never
        /// cache.R, so the new instance rebuilds its tables. The objects are shared, so Y() on
        /// either instance calls tF on the same parts.
        /// </summary>
        public WYh b()
        {
            WYh cache = new WYh();
            cache.W = this.workbook;
            cache.E = this.relationships;
            cache.l = this.sharedStrings;
            cache.o = this.styles;
            cache.R = this.sheetTables;
            return cache;
        }
        /// <summary>
        /// Returns name unchanged unless a workbook is loaded, the sheet id for name passes pO.YF,
        /// and workbook.E(name) gives a value that fails it; only then is that value returned.
        /// </summary>
        public string R(string name)
        {
            string result = name;
            string alternative;
            if (this.workbook != null)
            {
                if (pO.YF(this.workbook.n(name)))
                {
                    alternative = this.workbook.E(name);
                    if (!pO.YF(alternative))
                    {
                        result = alternative;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Produces one SZQ per sheet in workbook order, copying j and A, and returns an empty
        /// array rather than null when there is no workbook or sheet list.
        /// </summary>
        public SZQ[] w()
        {
            JQl<SZR.St> sheets;
            SZQ[] result;
            SZR.St sheet;
            SZQ info;
            if (this.workbook != null)
            {
                sheets = this.workbook.f();
                if (sheets != null)
                {
                    result = new SZQ[sheets.oc()];
                    for (int index = 0; index < sheets.oc(); index++)
                    {
                        sheet = sheets.Nu(index);
                        info = new SZQ();
                        info.X = sheet.j;
                        info.e = sheet.A;
                        result[index] = info;
                    }
                    return result;
                }
            }
            return new SZQ[0];
        }
        public clp<string, string> C()
        {
            if (this.workbook != null)
            {
                return this.workbook.V();
            }
            return new clp<string, string>();
        }
        /// <summary>
        /// Merges every sheet's table map into one result in sheet order; when tables were never
        /// loaded (tablesOnly with loadTables false) the result is empty.
        /// </summary>
        public clp<string, string> K()
        {
            clp<string, string> result = new clp<string, string>();
            if (this.sheetTables != null)
            {
                for (int index = 0; index < this.sheetTables.Length; index += 1)
                {
                    clp<string, string> tables = this.sheetTables[index].C();
                    foreach (string key in this.sheetTables[index].C().O())
                    {
                        result.HJ(key, tables.m(key));
                    }
                }
            }
            return result;
        }
        public void x(WJJ settings)
        {
            this.settings = settings;
        }
        /// <summary>
        /// When rangeText passes pO.YF nothing changes. Otherwise WJS.n gives four bounds that go
        /// to WYd in the same order WJ uses (first row, first column, last row, last column).
        /// Clearing rangeFromDimension stops n() from dropping this explicit range when the next
        /// sheet opens.
        /// </summary>
        public void G(string rangeText)
        {
            if (!pO.YF(rangeText))
            {
                int[] bounds;
                bounds = WJS.n(rangeText);
                this.range = new WYd(bounds[0], bounds[1], bounds[2], bounds[3]);
                this.rangeFromDimension = false;
            }
        }
        public void n(string sheetName, WYe sink)
        {
            // The reader of any previously opened sheet is released before a new one replaces it.
            if (this.sheetReader != null)
            {
                this.sheetReader.tF();
            }
            string sheetId;
            string target;
            sheetId = this.workbook.n(sheetName);
            // The check runs before a new reader is created, so a rejected name leaves sheetReader
            // pointing at the reader just released.
            if (pO.YF(sheetId))
            {
                throw Skh.Y("", "Sheet is invalid: {0}", new object[] { sheetName });
            }
            target = this.relationships.d(sheetId);
            this.sheetReader = this.package.E(target, this);
            if (this.extendedRead)
            {
                this.sheetReader.S(true);
            }
            this.sheetReader.G(this.workbook.S());
            this.rowSink = sink;
            // A range that WJ took from the previous sheet's dimension is discarded so this sheet
            // can report its own, while an explicit range from G(string) is kept and applied again
            // to every sheet.
            if (this.rangeFromDimension)
            {
                this.range = null;
                this.rangeFromDimension = false;
            }
            // ApplyRange writes to rowSink, so the sink has to be assigned above before this
            // point.
            if (this.range != null)
            {
                this.ApplyRange(this.range);
            }
            // sheetReader.i() runs once here, and every later G() call runs it again and returns
            // its result.
            if (this.sheetReader != null)
            {
                this.sheetReader.i();
            }
        }
        /// <summary>
        /// Calls tF on the package, workbook, relationships, shared strings, styles and the current
        /// reader. It then puts rowLayout back to Regular so the next sheet chooses its layout
        /// again.
        /// </summary>
        public void Y()
        {
            if (this.package != null)
            {
                this.package.Y();
            }
            if (this.workbook != null)
            {
                this.workbook.tF();
            }
            if (this.relationships != null)
            {
                this.relationships.tF();
            }
            if (this.sharedStrings != null)
            {
                this.sharedStrings.tF();
            }
            if (this.styles != null)
            {
                this.styles.tF();
            }
            if (this.sheetReader != null)
            {
                this.sheetReader.tF();
            }
            this.rowLayout = RowLayout.Regular;
        }
        public bool G()
        {
            return this.sheetReader != null && this.sheetReader.i();
        }
        /// <summary>
        /// Takes effect only while no range is set, so an explicit G(string) range overrides the
        /// sheet's dimension. The new range is marked as dimension-derived so that n() drops it for
        /// the next sheet, and it goes straight to the sink.
        /// </summary>
        public void WJ(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            if (this.range == null)
            {
                this.range = new WYd(firstRow, firstColumn, lastRow, lastColumn);
                this.rangeFromDimension = true;
                this.ApplyRange(this.range);
            }
        }
        /// <summary>
        /// Starts a row, first sending empty rows for every skipped index so the sink sees
        /// consecutive indexes. Example: lastRowIndex 3 and rowIndex 7 give gap 4, so rows 4, 5 and
        /// 6 are sent with only slot 0 filled.
        /// </summary>
        public void tW(int rowIndex)
        {
            int gap;
            gap = rowIndex - this.lastRowIndex;
            // EnsureRowLayout picks the layout on the first row and tells the sink, and this
            // branch depends on that choice.
            this.EnsureRowLayout();
            object[] emptyRow;
            if (this.useFixedRow)
            {
                for (int offset = 0; offset < gap - 1; offset++)
                {
                    // Fixed rows have range.R + 1 slots. Slot 0 holds the row index and
                    // SetCellValue writes each cell at currentRow[column].
                    emptyRow = new object[this.range.R + 1];
                    emptyRow[0] = this.lastRowIndex + 1 + offset;
                    this.rowSink.tH(emptyRow);
                }
                // A new array for each row, so no cell from the previous row carries over.
                this.currentRow = new object[this.range.R + 1];
                this.currentRow[0] = rowIndex;
            }
            else
            {
                for (int offset = 0; offset < gap - 1; offset++)
                {
                    emptyRow = new object[1];
                    emptyRow[0] = this.lastRowIndex + 1 + offset;
                    this.rowSink.tH(emptyRow);
                }
                // In the list layout the row grows as cells arrive, again with the row index at
                // position 0.
                this.rowValues = new JQl<object>();
                this.rowValues.Add((object) rowIndex);
            }
        }
        /// <summary>
        /// Ends a row. In Complex layout currentRow is replaced by rowValues.f() before sending,
        /// and rowIndex is recorded so the next tW can compute its gap.
        /// </summary>
        public void tD(int rowIndex)
        {
            if (this.rowLayout == RowLayout.Complex)
            {
                this.currentRow = new object[this.rowValues.oc()];
                this.currentRow = this.rowValues.f();
            }
            this.rowSink.tH(this.currentRow);
            this.lastRowIndex = rowIndex;
        }
        /// <summary>
        /// Stores one cell in the current row and ignores null values. In Simple layout a column at
        /// or past the array length is dropped. The type picks the conversion: "s" parses an index
        /// into the shared strings, "str" and "inlineStr" keep the text, "b" maps "1" to true and
        /// anything else to false, and every other type is converted by the style's format code.
        /// </summary>
        public void sa(int row, int column, object value, string style, string type)
        {
            object cellValue;
            int index;
            int format;
            if (null == value)
            {
                return;
            }
            if (this.rowLayout == RowLayout.Simple &&
                column >= this.currentRow.Length)
            {
                return;
            }
            // With settings.r set, text that starts with "#" and for which WJS.i("FORMULA", text)
            // is true is skipped, so the cell stays empty.
            if (this.settings != null &&
                this.settings.r)
            {
                string text = value as string;
                if (text != null &&
                    text.StartsWith("#") &&
                    WJS.i("FORMULA", text))
                {
                    return;
                }
            }
            if ("s".Equals(type))
            {
                // A non-numeric index makes int.Parse throw, and nothing here catches it.
                index = int.Parse((string) value);
                cellValue = this.sharedStrings.G(index);
                this.SetCellValue(column, cellValue);
            }
            else if ("str".Equals(type) ||
                "inlineStr".Equals(type))
            {
                this.SetCellValue(column, value);
            }
            else if ("b".Equals(type))
            {
                if ("1".Equals(value))
                {
                    cellValue = true;
                }
                else
                {
                    cellValue = false;
                }
                this.SetCellValue(column, cellValue);
            }
            else
            {
                if (style != null)
                {
                    // formatCache is created once in Initialize and never cleared, so each style
                    // string is resolved once per instance and reused across sheets.
                    if (this.formatCache.ContainsKey(style))
                    {
                        format = this.formatCache.m(style);
                    }
                    else
                    {
                        index = int.Parse(style);
                        // With settings.G, styles.S gives the code, and a result of -99 falls back
                        // to WJS.w on styles.f(index); without it, WJS.A on styles.f(index) is
                        // used.
                        if (this.settings != null &&
                            this.settings.G)
                        {
                            format = this.styles.S(index);
                            if (format == -99)
                            {
                                format = WJS.w(this.styles.f(index));
                            }
                        }
                        else
                        {
                            format = WJS.A(this.styles.f(index));
                        }
                        this.formatCache.HJ(style, format);
                    }
                    // Codes 11, 8, 5, 17, 6 and 16 each store a value and return. Any other code
                    // falls through to the generic numeric handling below.
                    switch (format)
                    {
                        case 11:
                        {
                            // settings.H keeps the raw text in both numeric cases. Without it, a
                            // parse that fails also stores the raw text.
                            if (this.settings != null &&
                                this.settings.H)
                            {
                                this.SetCellValue(column, value);
                            }
                            else
                            {
                                try
                                {
                                    // int.Parse uses the current culture and rejects fractions, so
                                    // "3.0" is stored as the string "3.0".
                                    cellValue = int.Parse((string) value);
                                    this.SetCellValue(column, cellValue);
                                }
                                catch (Exception)
                                {
                                    this.SetCellValue(column, value);
                                }
                            }
                            return;
                        }
                        case 8:
                        {
                            if (this.settings != null &&
                                this.settings.H)
                            {
                                this.SetCellValue(column, value);
                            }
                            else
                            {
                                try
                                {
                                    cellValue = double.Parse((string) value, NumberFormatInfo.InvariantInfo);
                                    this.SetCellValue(column, cellValue);
                                }
                                catch (Exception)
                                {
                                    this.SetCellValue(column, value);
                                }
                            }
                            return;
                        }
                        case 5:
                        {
                            try
                            {
                                // The date and time cases ignore settings.H and always try to
                                // convert, shifting by date1904 first.
                                DateTime date = ExcelDateConverter.ToDateTime(
                                    double.Parse((string) value, NumberFormatInfo.InvariantInfo), this.date1904);
                                cellValue = BZ.w(date);
                                this.SetCellValue(column, cellValue);
                            }
                            catch (Exception)
                            {
                                this.SetCellValue(column, value);
                            }
                            return;
                        }
                        case 17:
                        {
                            try
                            {
                                TimeSpan time = ExcelDateConverter.ToTimeSpan(
                                    double.Parse((string) value, NumberFormatInfo.InvariantInfo), this.date1904);
                                cellValue = pd.K(time);
                                this.SetCellValue(column, cellValue);
                            }
                            catch (Exception)
                            {
                                this.SetCellValue(column, value);
                            }
                            return;
                        }
                        case 6:
                        {
                            try
                            {
                                DateTime dateTime = ExcelDateConverter.ToDateTime(
                                    double.Parse((string) value, NumberFormatInfo.InvariantInfo), this.date1904);
                                cellValue = new AG(dateTime);
                                this.SetCellValue(column, cellValue);
                            }
                            catch (Exception)
                            {
                                this.SetCellValue(column, value);
                            }
                            return;
                        }
                        // Code 16 always keeps the raw text.
                        case 16:
                        {
                            this.SetCellValue(column, value);
                            return;
                        }
                    }
                }
                // Reached for styles whose code has no case above and for cells with no style.
                if (this.settings != null &&
                    this.settings.H)
                {
                    this.SetCellValue(column, value);
                }
                else
                {
                    try
                    {
                        double number = double.Parse((string) value, NumberFormatInfo.InvariantInfo);
                        // settings.G turns whole numbers into int, so "42" becomes 42 while "42.5"
                        // stays a double. "1E3" passes the modulo test, but int.Parse rejects it,
                        // so the catch stores the raw text; the same happens to "3000000000",
                        // which overflows int.
                        if (this.settings != null &&
                            this.settings.G &&
                            number % 1d == 0d)
                        {
                            cellValue = int.Parse((string) value);
                        }
                        else
                        {
                            cellValue = number;
                        }
                    }
                    catch (Exception)
                    {
                        this.SetCellValue(column, value);
                        return;
                    }
                    this.SetCellValue(column, cellValue);
                }
            }
        }
        /// <summary>
        /// Resolves a row style to a format code by the same rule sa uses, but without formatCache,
        /// and uses 16 when the row has no style. The code goes to the sink's oa after the layout
        /// has been fixed.
        /// </summary>
        public void oH(int rowIndex, string style)
        {
            int format;
            int styleIndex;
            this.EnsureRowLayout();
            if (style != null)
            {
                styleIndex = int.Parse(style);
                if (this.settings != null &&
                    this.settings.G)
                {
                    format = this.styles.S(styleIndex);
                    if (format == -99)
                    {
                        format = WJS.w(this.styles.f(styleIndex));
                    }
                }
                else
                {
                    format = WJS.A(this.styles.f(styleIndex));
                }
            }
            else
            {
                format = 16;
            }
            this.rowSink.oa(rowIndex, format);
        }
        /// <summary>
        /// Loads each part only when the cache did not supply it. The workbook comes first because
        /// the sheet count and date1904 are read from it.
        /// </summary>
        private void Initialize(WYh cache)
        {
            SZG sheetRelationships;
            JQl<string> ids;
            JQl<string> tablePaths;
            string id;
            string target;
            if (cache != null)
            {
                this.workbook = cache.W;
                this.relationships = cache.E;
                this.sharedStrings = cache.l;
                this.styles = cache.o;
            }
            if (this.workbook == null)
            {
                this.workbook = this.package.j();
                this.workbook.tJ();
            }
            if (this.sheetTables == null)
            {
                // Sheet i is paired with the relationship part keyed by the text of i + 1, so the
                // first sheet uses "1".
                this.sheetTables = new WYJ[this.workbook.f().oc()];
                for (int sheetIndex = 0; sheetIndex < this.sheetTables.Length; sheetIndex++)
                {
                    sheetRelationships = this.package.j((sheetIndex + 1).ToString());
                    sheetRelationships.tJ();
                    ids = sheetRelationships.E();
                    tablePaths = new JQl<string>();
                    for (int idIndex = 0; idIndex < ids.oc(); idIndex++)
                    {
                        id = ids.Nu(idIndex);
                        target = sheetRelationships.d(id);
                        // Keeps only targets under a tables folder and removes every "../". For
                        // example, "../tables/table1.xml" becomes "tables/table1.xml" and
                        // "xl/../tables/t.xml" becomes "xl/tables/t.xml".
                        if (target.StartsWith("xl/../tables/") ||
                            target.StartsWith("../tables/"))
                        {
                            tablePaths.Add(target.Replace("../", ""));
                        }
                    }
                    this.sheetTables[sheetIndex] = this.package.n(this.workbook.f().Nu(sheetIndex).j, tablePaths);
                    this.sheetTables[sheetIndex].tJ();
                }
            }
            if (this.relationships == null)
            {
                this.relationships = this.package.C();
                this.relationships.tJ();
            }
            if (this.sharedStrings == null)
            {
                this.sharedStrings = this.package.O();
                // The flag has to be set before tJ so that loading uses it.
                if (this.extendedRead)
                {
                    this.sharedStrings.f(true);
                }
                this.sharedStrings.tJ();
            }
            if (this.styles == null)
            {
                this.styles = this.package.q();
                this.styles.tJ();
            }
            if (this.workbook != null)
            {
                // The workbook's j() value sets date1904, which adds 1462 to every serial before
                // dates and times are converted.
                this.date1904 = this.workbook.j();
            }
            // This is the only place formatCache is created, so the tablesOnly constructor leaves
            // it null.
            this.formatCache = new clp<string, int>();
        }
        /// <summary>
        /// Loads the workbook if needed and, only when loadTables is set, runs the same per-sheet
        /// table scan as Initialize, leaving every other part unloaded.
        /// </summary>
        private void LoadSheetTables(bool loadTables)
        {
            SZR.St sheet;
            SZG sheetRelationships;
            JQl<string> ids;
            JQl<string> tablePaths;
            string id;
            string target;
            if (this.workbook == null)
            {
                this.workbook = this.package.j();
                this.workbook.tJ();
            }
            if (loadTables)
            {
                this.sheetTables = new WYJ[this.workbook.f().oc()];
                for (int sheetIndex = 0; sheetIndex < this.sheetTables.Length; sheetIndex++)
                {
                    sheet = this.workbook.f().Nu(sheetIndex);
                    sheetRelationships = this.package.j((sheetIndex + 1).ToString());
                    sheetRelationships.tJ();
                    ids = sheetRelationships.E();
                    tablePaths = new JQl<string>();
                    for (int idIndex = 0; idIndex < ids.oc(); idIndex++)
                    {
                        id = ids.Nu(idIndex);
                        target = sheetRelationships.d(id);
                        if (target.StartsWith("xl/../tables/") ||
                            target.StartsWith("../tables/"))
                        {
                            tablePaths.Add(target.Replace("../", ""));
                        }
                    }
                    this.sheetTables[sheetIndex] = this.package.n(sheet.j, tablePaths);
                    this.sheetTables[sheetIndex].tJ();
                }
            }
        }
        /// <summary>
        /// Sends the bounds to the sink as H, R, j, a and sets lastRowIndex to j. tW therefore
        /// treats row j as already sent, and a first row of j + 1 produces no filler rows.
        /// </summary>
        private void ApplyRange(WYd bounds)
        {
            if (bounds != null)
            {
                this.rowSink.WF(bounds.H, bounds.R, bounds.j, bounds.a);
                this.lastRowIndex = bounds.j;
            }
        }
        /// <summary>
        /// The fixed layout writes straight into the array. The list layout appends, overwrites or
        /// pads: with count 2 (row index plus one cell) and column 5, nulls fill positions 2 to 4
        /// and the value lands at 5, while a column below the count goes to rowValues.l.
        /// </summary>
        private void SetCellValue(int column, object value)
        {
            int index;
            int padding;
            int missing;
            if (this.useFixedRow)
            {
                this.currentRow[column] = value;
            }
            else
            {
                index = column;
                if (index == this.rowValues.oc())
                {
                    this.rowValues.Add(value);
                }
                else
                {
                    if (index < this.rowValues.oc())
                    {
                        this.rowValues.l(index, value);
                    }
                    else
                    {
                        padding = 0;
                        missing = index - this.rowValues.oc();
                        while (padding < missing)
                        {
                            this.rowValues.Add((object) null);
                            padding++;
                        }
                        this.rowValues.Add(value);
                    }
                }
            }
        }
        /// <summary>
        /// Decides only while the layout is Regular, so once until Y() resets it, even across
        /// sheets opened by n(). WJS.S(range) selects the fixed array (Simple) or the list
        /// (Complex), and ty tells the sink which one.
        /// </summary>
        private void EnsureRowLayout()
        {
            if (this.rowLayout == RowLayout.Regular)
            {
                if (WJS.S(this.range))
                {
                    this.rowLayout = RowLayout.Simple;
                    this.useFixedRow = true;
                }
                else
                {
                    this.rowLayout = RowLayout.Complex;
                    this.useFixedRow = false;
                }
                this.rowSink.ty(this.useFixedRow);
            }
        }
        /// <summary>
        /// Regular means the layout has not been chosen yet.
        /// </summary>
        private enum RowLayout
        {
            Regular = 0,
            Complex = 1,
            Simple = 2
        }
        private WYp package;
        private SZR workbook;
        private WYJ[] sheetTables;
        private SZG relationships;
        private SZO sharedStrings;
        private SZZ sheetReader;
        private SZu styles;
        private WYe rowSink;
        private object[] currentRow;
        private WYd range;
        /// <summary>
        /// True when range came from WJ (sheet dimension) rather than G(string).
        /// </summary>
        private bool rangeFromDimension;
        private clp<string, int> formatCache;
        /// <summary>
        /// Index of the last row sent, set by ApplyRange and tD and read by tW to find gaps.
        /// </summary>
        private int lastRowIndex;
        private WJJ settings;
        private JQl<object> rowValues;
        private bool useFixedRow;
        private bool date1904 = false;
        private object syncRoot = new object();
        private RowLayout rowLayout = RowLayout.Regular;
        private bool extendedRead = false;
        /// <summary>
        /// Converts spreadsheet serial day numbers to DateTime and TimeSpan.
        /// </summary>
        private static class ExcelDateConverter
        {
            public static DateTime ToDateTime(double serial, bool date1904)
            {
                // Serials above 2958465.99 return MaxValue instead of going through the tick
                // arithmetic.
                if (serial > 2958465.99d)
                {
                    return DateTime.MaxValue;
                }
                if (date1904)
                {
                    serial += 1462d;
                }
                // Serials below 60 gain one day, so 1 is converted as 2 while 61 stays 61.
                if (serial < 60d)
                {
                    serial++;
                }
                return FromSerialDateTime(serial);
            }
            public static TimeSpan ToTimeSpan(double serial, bool date1904)
            {
                if (serial > 2958465.99d)
                {
                    return TimeSpan.MaxValue;
                }
                if (date1904)
                {
                    serial += 1462d;
                }
                if (serial < 60d)
                {
                    serial++;
                }
                return FromSerialTimeSpan(serial);
            }
            /// <summary>
            /// Rounds the serial to whole milliseconds, half away from zero, then adds the offset
            /// of daysToBaseDate (693593 days) and converts to ticks. Example: serial 1.5 gives
            /// 129600000 ms, and adding 59926435200000 ms for the base gives 59926564800000 ms
            /// before multiplying by 10000.
            /// </summary>
            public static DateTime FromSerialDateTime(double serial)
            {
                int millisecondsPerDay = 86400000;
                long ticksPerMillisecond = 10000L;
                long ticksPerDay = 864000000000L;
                int daysToBaseDate = 693593;
                long baseTicks = daysToBaseDate * ticksPerDay;
                long milliseconds = (long) (serial * millisecondsPerDay + (serial >= 0d ? 0.5 : -0.5));
                if (milliseconds < 0L)
                {
                    // Negative serials keep the day part but count the time forward from the start
                    // of that day. Example: -1.25 gives -108000000 ms, the remainder -21600000
                    // doubled and subtracted gives -64800000, which is day -1 at a quarter day.
                    milliseconds -= milliseconds % millisecondsPerDay * 2L;
                }
                milliseconds += baseTicks / ticksPerMillisecond;
                milliseconds *= ticksPerMillisecond;
                return new DateTime(milliseconds);
            }
            /// <summary>
            /// Same arithmetic as FromSerialDateTime, so the TimeSpan covers the span from
            /// DateTime's zero point to the converted moment, base offset included.
            /// </summary>
            public static TimeSpan FromSerialTimeSpan(double serial)
            {
                int millisecondsPerDay = 86400000;
                long ticksPerMillisecond = 10000L;
                long ticksPerDay = 864000000000L;
                int daysToBaseDate = 693593;
                long baseTicks = daysToBaseDate * ticksPerDay;
                long milliseconds = (long) (serial * millisecondsPerDay + (serial >= 0d ? 0.5 : -0.5));
                if (milliseconds < 0L)
                {
                    milliseconds -= milliseconds % millisecondsPerDay * 2L;
                }
                milliseconds += baseTicks / ticksPerMillisecond;
                milliseconds *= ticksPerMillisecond;
                return new TimeSpan(milliseconds);
            }
        }
    }
}
