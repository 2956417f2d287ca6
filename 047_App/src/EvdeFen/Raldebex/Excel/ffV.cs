/*
 * Reads cell data from one spreadsheet package and streams it row by row to an ffu output.
 * Construction opens the package, and Initialize parses the workbook, per-sheet tables, workbook
 * relationships, shared strings and styles, or reuses those given in an ffm cache. F(sheetName,
 * output) opens a sheet through the relationships and hands this object to the sheet parser as its
 * ffi handler. The parser's callbacks then build rows here: Ks for bounds, JJn and JJr around a
 * row, aJ per cell and UJ for a column's type. Cell text is converted by type and style, and each
 * finished row goes out through output.JJU.
 */
using System;
using System.Globalization;
using EvdeFen.Raldebex.Excel;

namespace EvdeFen.Raldebex.Excel
{
    internal sealed class ffV : ffi
    {
        private ffC package;
        private fRZ workbook;
        private ffD[] tables;
        private ffl relationships;
        private ffp sharedStrings;
        private fff sheetReader;
        private ffo styles;
        private ffu output;
        private object[] rowValues;
        /// <summary>
        /// The bounds in use, set by F(reference) or, when none is set, by the Ks callback.
        /// </summary>
        private CellRange range;
        /// <summary>
        /// True when range came from Ks, so F(sheetName, output) discards it before the next sheet,
        /// while a range from F(reference) carries over.
        /// </summary>
        private bool rangeFromDimension;
        /// <summary>
        /// Caches the data type resolved for each style string, so aJ resolves a style only once
        /// per Initialize.
        /// </summary>
        private oVC<string, int> styleTypes;
        /// <summary>
        /// Number of the last row sent to output, starting at the range's first row; JJn pads any
        /// rows between it and the next row.
        /// </summary>
        private int lastRow;
        private fww options;
        private lxi<object> rowList;
        private bool fixedWidth;
        private object syncRoot = new object();
        private bool isDate1904 = false;
        /// <summary>
        /// Decided on the first JJn or UJ and kept across sheets until Y resets it.
        /// </summary>
        private ffV.RowMode rowMode = ffV.RowMode.Undetermined;
        private bool preserveStrings = false;

        public ffV(string path, bool preserveStrings)
        {
            this.preserveStrings = preserveStrings;
            this.package = new ffC(this.syncRoot);
            this.package.k(path);
            this.Initialize(null);
        }
        
        /// <summary>
        /// Reuses the parsed parts in cache instead of parsing them again.
        /// </summary>
        public ffV(string path, ffm cache, bool preserveStrings)
        {
            this.preserveStrings = preserveStrings;
            this.package = new ffC(this.syncRoot);
            this.package.k(path);
            this.Initialize(cache);
        }
        
        /// <summary>
        /// With metadataOnly set, only the workbook is parsed, plus its tables when loadTables is
        /// set. Relationships, shared strings and styles stay unloaded, and preserveStrings keeps
        /// its default false.
        /// </summary>
        public ffV(string path, bool metadataOnly, bool loadTables)
        {
            this.package = new ffC(this.syncRoot);
            this.package.k(path);
            if (metadataOnly)
            {
                this.LoadTables(loadTables);
            }
            else
            {
                this.Initialize(null);
            }
        }

        public ffV(oSR stream, bool preserveStrings)
        {
            this.preserveStrings = preserveStrings;
            this.package = new ffC(this.syncRoot);
            this.package.C(stream);
            this.Initialize(null);
        }

        /// <summary>
        /// Bundles the parsed parts for reuse by the cache constructor. Initialize takes back
        /// workbook, relationships, shared strings and styles, but not hie, so tables are parsed
        /// again.
        /// </summary>
        public ffm v()
        {
            ffm cache = new ffm();
            cache.e = this.workbook;
            cache.hid = this.relationships;
            cache.C = this.sharedStrings;
            cache.n = this.styles;
            cache.hie = this.tables;
            ffm result = cache;
            return result;
        }

        /// <summary>
        /// A sheet name comes back unchanged, as does a name M can't resolve. Otherwise the
        /// reference text is returned, so a defined name Totals for 'Data!$B$2' gives 'Data!$B$2'.
        /// </summary>
        public string e(string name)
        {
            string result = name;
            if (this.workbook != null)
            {
                if (pEG.ry(this.workbook.C(name)))
                {
                    string reference = this.workbook.M(name);
                    if (!pEG.ry(reference))
                    {
                        result = reference;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// One fRx per sheet in workbook order, with W the name and t the hidden flag; an empty
        /// array when no workbook is loaded.
        /// </summary>
        public fRx[] F()
        {
            if (this.workbook != null)
            {
                lxi<fRZ.rg> sheets = this.workbook.e();
                if (sheets != null)
                {
                    fRx[] infos = new fRx[sheets.wd()];
                    for (int index = 0; index < sheets.wd(); index++)
                    {
                        fRZ.rg sheet = sheets.wa(index);
                        fRx info = new fRx();
                        info.W = sheet.S;
                        info.t = sheet.hhf;
                        infos[index] = info;
                    }
                    fRx[] result = infos;
                    return result;
                }
            }
            return new fRx[0];
        }

        public oVC<string, string> q()
        {
            oVC<string, string> names = new oVC<string, string>();
            if (this.workbook != null)
            {
                names = this.workbook.I();
            }
            oVC<string, string> result = names;
            return result;
        }
        
        /// <summary>
        /// Merges every sheet's table map into one, taking keys from each map through l and values
        /// through R.
        /// </summary>
        public oVC<string, string> l()
        {
            oVC<string, string> names = new oVC<string, string>();
            if (this.tables != null)
            {
                for (int index = 0; index < this.tables.Length; index++)
                {
                    oVC<string, string> sheetTables = this.tables[index].S();
                    foreach (string name in this.tables[index].S().l())
                    {
                        names.ma(name, sheetTables.R(name));
                    }
                }
            }
            oVC<string, string> result = names;
            return result;
        }

        public void j(fww options)
        {
            this.options = options;
        }

        /// <summary>
        /// fwb.Y's result is read in the constructor's order: first and last column, then first and
        /// last row. When pEG.ry(reference) holds, range stays as it was; otherwise
        /// rangeFromDimension is cleared so this range stays for later sheets.
        /// </summary>
        public void F(string reference)
        {
            if (!pEG.ry(reference))
            {
                int[] bounds = fwb.Y(reference);
                this.range = new CellRange(bounds[0], bounds[1], bounds[2], bounds[3]);
                this.rangeFromDimension = false;
            }
        }

        /// <summary>
        /// Closes the previous sheet parser and maps the sheet's id through the workbook
        /// relationships to a part name. It then makes a new parser with this object as handler. An
        /// unknown name throws after the old parser is closed.
        /// </summary>
        public void F(string sheetName, ffu output)
        {
            if (this.sheetReader != null)
            {
                this.sheetReader.JJs();
            }
            string id = this.workbook.C(sheetName);
            if (pEG.ry(id))
            {
                throw foY.O("", "Sheet is invalid: {0}", new object[] { sheetName });
            }
            string partName = this.relationships.b(id);
            this.sheetReader = this.package.e(partName, this);
            if (this.preserveStrings)
            {
                this.sheetReader.I(true);
            }
            this.sheetReader.C(this.workbook.F());
            this.output = output;
            // A range taken from the previous sheet's Ks call is dropped so this sheet can report
            // its own, and a range from F(reference) is sent to output now.
            if (this.rangeFromDimension)
            {
                this.range = null;
                this.rangeFromDimension = false;
            }
            if (this.range != null)
            {
                this.ApplyRange(this.range);
            }
            if (this.sheetReader != null)
            {
                // The result of this first F call is not used; I() makes the later calls.
                this.sheetReader.F();
            }
        }
        
        /// <summary>
        /// Closes the package first, then each part parser that exists, and resets the row mode so
        /// the next rows decide it again.
        /// </summary>
        public void Y()
        {
            if (this.package != null)
            {
                this.package.N();
            }
            if (this.workbook != null)
            {
                this.workbook.JJs();
            }
            if (this.relationships != null)
            {
                this.relationships.JJs();
            }
            if (this.sharedStrings != null)
            {
                this.sharedStrings.JJs();
            }
            if (this.styles != null)
            {
                this.styles.JJs();
            }
            if (this.sheetReader != null)
            {
                this.sheetReader.JJs();
            }
            this.rowMode = ffV.RowMode.Undetermined;
        }

        /// <summary>
        /// False once there is no sheet parser; otherwise whatever sheetReader.F() reports.
        /// </summary>
        public bool I()
        {
            bool result = this.sheetReader != null && this.sheetReader.F();
            return result;
        }

        /// <summary>
        /// Takes the bounds only when no range is set, marks them as lasting for this sheet only,
        /// and sends them straight to output.
        /// </summary>
        public void Ks(int firstColumn, int lastColumn, int firstRow, int lastRow)
        {
            if (this.range == null)
            {
                this.range = new CellRange(firstColumn, lastColumn, firstRow, lastRow);
                this.rangeFromDimension = true;
                this.ApplyRange(this.range);
            }
        }
        
        /// <summary>
        /// gap counts from lastRow: with lastRow 3 and row 6, rows 4 and 5 are sent first as arrays
        /// holding only their row number. In fixed mode a row is an array of range.M + 1 slots with
        /// slot 0 the row number, so columns index it directly. In variable mode the row is a list
        /// that starts with the row number.
        /// </summary>
        public void JJn(int row)
        {
            int gap = row - this.lastRow;
            this.DeterpriviViawMode();
            if (this.fixedWidth)
            {
                if (gap > 1)
                {
                    for (int index = 0; index < gap - 1; index++)
                    {
                        object[] emptyRow = new object[this.range.M + 1];
                        emptyRow[0] = this.lastRow + 1 + index;
                        this.output.JJU(emptyRow);
                    }
                }
                this.rowValues = new object[this.range.M + 1];
                this.rowValues[0] = row;
            }
            else
            {
                if (gap > 1)
                {
                    for (int index = 0; index < gap - 1; index++)
                    {
                        object[] emptyRow = new object[1];
                        emptyRow[0] = this.lastRow + 1 + index;
                        this.output.JJU(emptyRow);
                    }
                }
                this.rowList = new lxi<object>();
                this.rowList.Add(row);
            }
        }

        /// <summary>
        /// In variable mode the list becomes the row array here, with P's result replacing the
        /// array allocated first. Advancing lastRow gives JJn its base for the next gap.
        /// </summary>
        public void JJr(int row)
        {
            if (this.rowMode == ffV.RowMode.Variable)
            {
                this.rowValues = new object[this.rowList.wd()];
                this.rowValues = this.rowList.P();
            }
            this.output.JJU(this.rowValues);
            this.lastRow = row;
        }
        
        /// <summary>
        /// Drops null values and, in fixed mode, any column beyond the row array. With options.w
        /// set, it also drops a string that starts with '#' and that fwb.e matches against FORMULA.
        /// Otherwise the type decides: 's' is a shared string index, 'str' and 'inlineStr' stay as
        /// given, 'b' gives true only for '1', and anything else is converted by its style's data
        /// type.
        /// </summary>
        public void aJ(int row, int column, object value, string style, string type)
        {
            if (null == value)
            {
                return;
            }
            if (this.rowMode != ffV.RowMode.Fixed || column < this.rowValues.Length)
            {
                if (this.options == null || !this.options.w || value == null || !(value is string) || !((string)value).StartsWith("#") || !fwb.e("FORMULA", (string)value))
                {
                    if ("s".Equals(type))
                    {
                        int index = int.Parse((string)value);
                        object text = this.sharedStrings.C(index);
                        this.SetValue(column, text);
                    }
                    else if ("str".Equals(type) || "inlineStr".Equals(type))
                    {
                        this.SetValue(column, value);
                    }
                    else if ("b".Equals(type))
                    {
                        object flag;
                        if ("1".Equals(value))
                        {
                            flag = true;
                        }
                        else
                        {
                            flag = false;
                        }
                        this.SetValue(column, flag);
                    }
                    else
                    {
                        // A style's type is resolved once and cached. With options.k, styles.h is
                        // used unless it returns -99, in which case fwb.k classifies styles.A;
                        // without options.k, fwb.e does.
                        if (style != null)
                        {
                            int dataType;
                            if (this.styleTypes.ContainsKey(style))
                            {
                                dataType = this.styleTypes.R(style);
                            }
                            else
                            {
                                int styleIndex = int.Parse(style);
                                if (this.options != null && this.options.k)
                                {
                                    dataType = this.styles.h(styleIndex);
                                    if (dataType == -99)
                                    {
                                        dataType = fwb.k(this.styles.A(styleIndex));
                                    }
                                }
                                else
                                {
                                    dataType = fwb.e(this.styles.A(styleIndex));
                                }
                                this.styleTypes.ma(style, dataType);
                            }
                            // Each listed code returns after storing, and any parse failure stores
                            // the original text. options.n keeps raw text for 11 and 8. Codes 5
                            // and 6 go through ExcelDate.ToDateTime and 17 through ToTimeSpan,
                            // while unlisted codes fall through to the numeric conversion below.
                            switch (dataType)
                            {
                                case 11:
                                    if (this.options != null && this.options.n)
                                    {
                                        this.SetValue(column, value);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            object number = int.Parse((string)value);
                                            this.SetValue(column, number);
                                        }
                                        catch (Exception) { this.SetValue(column, value); }
                                    }
                                    return;
                                case 8:
                                    if (this.options != null && this.options.n)
                                    {
                                        this.SetValue(column, value);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            object number = double.Parse((string)value, NumberFormatInfo.InvariantInfo);
                                            this.SetValue(column, number);
                                        }
                                        catch (Exception) { this.SetValue(column, value); }
                                    }
                                    return;
                                case 16:
                                    this.SetValue(column, value);
                                    return;
                                case 5:
                                    try
                                    {
                                        DateTime date = ffV.ExcelDate.ToDateTime(double.Parse((string)value, NumberFormatInfo.InvariantInfo), this.isDate1904);
                                        this.SetValue(column, pCn.F(date));
                                    }
                                    catch (Exception) { this.SetValue(column, value); }
                                    return;
                                case 17:
                                    try
                                    {
                                        TimeSpan time = ffV.ExcelDate.ToTimeSpan(double.Parse((string)value, NumberFormatInfo.InvariantInfo), this.isDate1904);
                                        this.SetValue(column, pER.F(time));
                                    }
                                    catch (Exception) { this.SetValue(column, value); }
                                    return;
                                case 6:
                                    try
                                    {
                                        DateTime dateTime = ffV.ExcelDate.ToDateTime(double.Parse((string)value, NumberFormatInfo.InvariantInfo), this.isDate1904);
                                        this.SetValue(column, new pqG(dateTime));
                                    }
                                    catch (Exception) { this.SetValue(column, value); }
                                    return;
                            }
                        }
                        // Reached with no style or an unlisted code. Unless options.n keeps the
                        // text, it is parsed as an invariant double and, when options.k is set and
                        // there is no fraction, re-parsed as an int from the original text: '42'
                        // gives int 42 and '2.5' gives double 2.5.
                        if (this.options != null && this.options.n)
                        {
                            this.SetValue(column, value);
                        }
                        else
                        {
                            object number;
                            try
                            {
                                double parsed = double.Parse((string)value, NumberFormatInfo.InvariantInfo);
                                if (this.options != null && this.options.k && parsed % 1d == 0d)
                                {
                                    number = int.Parse((string)value);
                                }
                                else
                                {
                                    number = parsed;
                                }
                            }
                            catch (Exception)
                            {
                                this.SetValue(column, value);
                                return;
                            }
                            this.SetValue(column, number);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Reports a column's data type to output, resolved as in aJ but without the cache; a null
        /// style reports 16, the code aJ stores unchanged.
        /// </summary>
        public void UJ(int column, string style)
        {
            this.DeterpriviViawMode();
            int dataType;
            if (style != null)
            {
                int styleIndex = int.Parse(style);
                if (this.options != null && this.options.k)
                {
                    dataType = this.styles.h(styleIndex);
                    if (dataType == -99)
                    {
                        dataType = fwb.k(this.styles.A(styleIndex));
                    }
                }
                else
                {
                    dataType = fwb.e(this.styles.A(styleIndex));
                }
            }
            else
            {
                dataType = 16;
            }
            this.output.UK(column, dataType);
        }
        
        /// <summary>
        /// Cached parts are taken first and only missing ones are parsed. The workbook must come
        /// before tables, which need its sheet count and names, and before isDate1904 is read.
        /// preserveStrings reaches the shared strings parser before it parses.
        /// </summary>
        private void Initialize(ffm cache)
        {
            if (cache != null)
            {
                this.workbook = cache.e;
                this.relationships = cache.hid;
                this.sharedStrings = cache.C;
                this.styles = cache.n;
            }
            if (this.workbook == null)
            {
                this.workbook = this.package.A();
                this.workbook.JJo();
            }
            if (this.tables == null)
            {
                this.tables = new ffD[this.workbook.e().wd()];
                for (int index = 0; index < this.tables.Length; index++)
                {
                    // Relationships are looked up by position, so the first sheet in the workbook
                    // uses sheet1.xml.rels.
                    ffl sheetRelationships = this.package.S((index + 1).ToString());
                    sheetRelationships.JJo();
                    lxi<string> ids = sheetRelationships.h();
                    lxi<string> tableParts = new lxi<string>();
                    for (int idIndex = 0; idIndex < ids.wd(); idIndex++)
                    {
                        string id = ids.wa(idIndex);
                        string target = sheetRelationships.b(id);
                        // Only table targets are kept, with every '../' removed:
                        // '../tables/table1.xml' becomes 'tables/table1.xml' and
                        // 'xl/../tables/table1.xml' becomes 'xl/tables/table1.xml'.
                        if (target.StartsWith("xl/../tables/") || target.StartsWith("../tables/"))
                        {
                            tableParts.Add(target.Replace("../", ""));
                        }
                    }
                    this.tables[index] = this.package.D(this.workbook.e().wa(index).S, tableParts);
                    this.tables[index].JJo();
                }
            }
            if (this.relationships == null)
            {
                this.relationships = this.package.h();
                this.relationships.JJo();
            }
            if (this.sharedStrings == null)
            {
                this.sharedStrings = this.package.l();
                if (this.preserveStrings)
                {
                    this.sharedStrings.M(true);
                }
                this.sharedStrings.JJo();
            }
            if (this.styles == null)
            {
                this.styles = this.package.W();
                this.styles.JJo();
            }
            if (this.workbook != null)
            {
                this.isDate1904 = this.workbook.N();
            }
            this.styleTypes = new oVC<string, int>();
        }

        /// <summary>
        /// Parses the workbook if needed and, with loadTables set, each sheet's tables as
        /// Initialize does; nothing else is loaded.
        /// </summary>
        private void LoadTables(bool loadTables)
        {
            if (this.workbook == null)
            {
                this.workbook = this.package.A();
                this.workbook.JJo();
            }
            if (loadTables)
            {
                this.tables = new ffD[this.workbook.e().wd()];
                for (int index = 0; index < this.tables.Length; index++)
                {
                    fRZ.rg sheet = this.workbook.e().wa(index);
                    ffl sheetRelationships = this.package.S((index + 1).ToString());
                    sheetRelationships.JJo();
                    lxi<string> ids = sheetRelationships.h();
                    lxi<string> tableParts = new lxi<string>();
                    for (int idIndex = 0; idIndex < ids.wd(); idIndex++)
                    {
                        string id = ids.wa(idIndex);
                        string target = sheetRelationships.b(id);
                        if (target.StartsWith("xl/../tables/") || target.StartsWith("../tables/"))
                        {
                            tableParts.Add(target.Replace("../", ""));
                        }
                    }
                    this.tables[index] = this.package.D(sheet.S, tableParts);
                    this.tables[index].JJo();
                }
            }
        }
        
        /// <summary>
        /// Sends the bounds to output and starts row counting at the first row so JJn pads from
        /// there; null bounds do nothing.
        /// </summary>
        private void ApplyRange(CellRange bounds)
        {
            if (bounds != null)
            {
                this.output.KT(bounds.W, bounds.M, bounds.c, bounds.T);
                this.lastRow = bounds.c;
            }
        }
        
        /// <summary>
        /// Fixed mode writes straight into the row array. Variable mode treats the column as a list
        /// index with slot 0 holding the row number: it overwrites an existing slot, appends at the
        /// end, or pads with nulls first. A 2-item list given column 4 gets nulls at 2 and 3 and
        /// the value at 4.
        /// </summary>
        private void SetValue(int column, object value)
        {
            if (this.fixedWidth)
            {
                this.rowValues[column] = value;
            }
            else
            {
                int index = column;
                if (index == this.rowList.wd())
                {
                    this.rowList.Add(value);
                }
                else if (index < this.rowList.wd())
                {
                    this.rowList.k(index, value);
                }
                else
                {
                    int missing = index - this.rowList.wd();
                    for (int pad = 0; pad < missing; pad++)
                    {
                        this.rowList.Add(null);
                    }
                    this.rowList.Add(value);
                }
            }
        }

        /// <summary>
        /// Runs its choice only while the mode is undetermined: fwb.W(range) picks fixed width, and
        /// output learns the choice once through JJx.
        /// </summary>
        private void DeterpriviViawMode()
        {
            if (this.rowMode == ffV.RowMode.Undetermined)
            {
                if (fwb.W(this.range))
                {
                    this.rowMode = ffV.RowMode.Fixed;
                    this.fixedWidth = true;
                }
                else
                {
                    this.rowMode = ffV.RowMode.Variable;
                    this.fixedWidth = false;
                }
                this.output.JJx(this.fixedWidth);
            }
        }

        private enum RowMode
        {
            Undetermined = 0,
            Variable = 1,
            Fixed = 2
        }

        /// <summary>
        /// Turns serial numbers into DateTime or TimeSpan values with identical arithmetic.
        /// </summary>
        private static class ExcelDate
        {
            /// <summary>
            /// Serials above 2958465.99 give DateTime.MaxValue. In 1904 mode 1462 is added, and
            /// then any serial below 60 gets one more day: serial 10 becomes 11, serial 100 stays
            /// 100, and a 1904 serial 0 becomes 1462.
            /// </summary>
            public static DateTime ToDateTime(double serial, bool isDate1904)
            {
                if (serial > 2.95846599E+006)
                {
                    DateTime maximum = DateTime.MaxValue;
                    return maximum;
                }
                if (isDate1904)
                {
                    serial += 1462.0;
                }
                if (serial < 60.0)
                {
                    serial += 1.0;
                }
                DateTime result = ExcelDate.DateTimeFromSerial(serial);
                return result;
            }

            /// <summary>
            /// Same adjustments as ToDateTime, with TimeSpan.MaxValue above the limit.
            /// </summary>
            public static TimeSpan ToTimeSpan(double serial, bool isDate1904)
            {
                if (serial > 2.95846599E+006)
                {
                    TimeSpan maximum = TimeSpan.MaxValue;
                    return maximum;
                }
                if (isDate1904)
                {
                    serial += 1462.0;
                }
                if (serial < 60.0)
                {
                    serial += 1.0;
                }
                TimeSpan result = ExcelDate.TimeSpanFromSerial(serial);
                return result;
            }

            public static DateTime DateTimeFromSerial(double serial)
            {
                int millisecondsPerDay = 86400000;
                long ticksPerMillisecond = 10000L;
                long ticksPerDay = 864000000000L;
                int baseDays = 693593;
                long baseTicks = (long)baseDays * ticksPerDay;
                // Rounds to the nearest millisecond, with halves going away from zero.
                long milliseconds = (long)(serial * (double)millisecondsPerDay + ((serial >= 0.0) ? 0.5 : -0.5));
                // For negative serials the time fraction counts forward within the day: -1.25 is
                // -108000000 ms, and subtracting twice its remainder of -21600000 gives -64800000
                // ms, one day back plus six hours.
                if (milliseconds < 0L)
                {
                    milliseconds -= milliseconds % (long)millisecondsPerDay * 2L;
                }
                // The base is added in milliseconds and the sum scaled to ticks, so from here on
                // the variable holds ticks.
                milliseconds += baseTicks / ticksPerMillisecond;
                milliseconds *= ticksPerMillisecond;
                DateTime result = new DateTime(milliseconds);
                return result;
            }

            /// <summary>
            /// Same arithmetic as DateTimeFromSerial, so the TimeSpan's ticks include the base
            /// offset of 693593 days.
            /// </summary>
            public static TimeSpan TimeSpanFromSerial(double serial)
            {
                int millisecondsPerDay = 86400000;
                long ticksPerMillisecond = 10000L;
                long ticksPerDay = 864000000000L;
                int baseDays = 693593;
                long baseTicks = (long)baseDays * ticksPerDay;
                long milliseconds = (long)(serial * (double)millisecondsPerDay + ((serial >= 0.0) ? 0.5 : -0.5));
                if (milliseconds < 0L)
                {
                    milliseconds -= milliseconds % (long)millisecondsPerDay * 2L;
                }
                milliseconds += baseTicks / ticksPerMillisecond;
                milliseconds *= ticksPerMillisecond;
                TimeSpan result = new TimeSpan(milliseconds);
                return result;
            }
        }
    }
}
