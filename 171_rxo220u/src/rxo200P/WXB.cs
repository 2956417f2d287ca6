/*
 * Turns one spreadsheet package into rows for a WXA handler. A constructor opens the package
 * through a WXy, and Initialize then reuses or loads the workbook, relationship, shared-string and
 * style parts. s opens a sheet and pulls its first chunk, and W pulls each later one. ww, vb, Hw,
 * vK and Eq are the WXj callbacks for the sheet reader, which is built with this object as its
 * target; they fill currentRow and pass each finished row to the handler. k releases the package
 * and every part.
 */
namespace rxo200P
{
    using System;
    using System.Globalization;

    internal sealed class WXB : WXj
    {
        public WXB(string path) : this(path, null)
        {
        }

        private WXy workbook;
        private Wgc workbookPart;
        private WgZ relationships;
        private WgN sharedStrings;
        private WXi sheetReader;
        private WXF styles;
        private WXA rowHandler;
        /// <summary>
        /// Slot 0 holds the row number and slots 1 to dimension.U hold cell values, so the length
        /// is dimension.U + 1.
        /// </summary>
        private object[] currentRow;
        /// <summary>
        /// Set by h from an explicit range, otherwise by the first ww call, otherwise defaulted to
        /// SheetDimension.B by vb or Eq; ww never replaces one already set.
        /// </summary>
        private SheetDimension dimension;
        /// <summary>
        /// Maps style index text to the format type that WAe.I returned. Hw fills it, so each style
        /// is resolved only once.
        /// </summary>
        private iii<string, string> formatTypes;
        /// <summary>
        /// Row number of the last row sent to the handler. ApplyDimension seeds it with the first
        /// row, and vK updates it.
        /// </summary>
        private int lastRow;
        private WAi options;
        /// <summary>
        /// Read from workbookPart.o() in Initialize and passed to every date conversion.
        /// </summary>
        private bool date1904 = false;
        /// <summary>
        /// A single lock object, shared with the WXy and every part it creates.
        /// </summary>
        private object syncRoot = new object();

        public WXB(string path, WXP parts)
        {
            workbook = new WXy(syncRoot);
            workbook.n(path);
            Initialize(parts);
        }

        public WXB(iyZ source)
        {
            workbook = new WXy(syncRoot);
            workbook.J(source);
            Initialize(null);
        }

        /// <summary>
        /// Bundles the four parts so that another WXB over the same file can start with them
        /// instead of loading them again; WXg does this.
        /// </summary>
        public WXP F()
        {
            WXP parts = new WXP();
            parts.d = workbookPart;
            parts.C = relationships;
            parts.t = sharedStrings;
            parts.R = styles;
            WXP result = parts;
            return result;
        }

        /// <summary>
        /// Returns sheetName unchanged unless the workbook part exists, its t lookup for the name
        /// satisfies LF.Sk, and the F lookup does not; in that case the F result is returned.
        /// </summary>
        public string n(string sheetName)
        {
            string result = sheetName;
            if (workbookPart != null && LF.Sk(workbookPart.t(sheetName)))
            {
                string alternate = workbookPart.F(sheetName);
                if (!LF.Sk(alternate))
                {
                    result = alternate;
                }
            }

            return result;
        }

        public void F(WAi settings)
        {
            this.options = settings;
        }

        /// <summary>
        /// Only a range that fails LF.Sk is parsed. WAe.k's four results are taken in order as
        /// first column, last column, first row and last row. The dimension is only stored here and
        /// reaches the handler when s runs.
        /// </summary>
        public void h(string range)
        {
            int[] bounds;
            bool empty = LF.Sk(range);
            if (!empty)
            {
                bounds = WAe.k(range);
                dimension = new SheetDimension(bounds[0], bounds[1], bounds[2], bounds[3]);
            }
        }

        /// <summary>
        /// Order matters here. rowHandler must be set before ApplyDimension, which calls it. The
        /// dimension must be applied before the first chunk is read, so that rows are sized from
        /// it.
        /// </summary>
        public void s(string sheetName, WXA handler)
        {
            if (sheetReader != null)
            {
                // Releases the reader of the sheet opened earlier before replacing it.
                sheetReader.vN();
            }

            string relationId = workbookPart.t(sheetName);
            // A relation id for which iRP.k holds cannot be followed, so the call throws through
            // WqA.X with the sheet name in the message.
            if (iRP.k(relationId))
            {
                string code = "";
                string message = "Sheet is invalid: {0}";
                object[] args = new object[1];
                args[0] = sheetName;
                throw WqA.X(code, message, args);
            }

            string target = relationships.t(relationId);
            // This object is passed to the new reader as its WXj target.
            this.sheetReader = workbook.Q(target, this);
            sheetReader.V(workbookPart.g());
            rowHandler = handler;
            if (dimension != null)
            {
                ApplyDimension(dimension);
            }

            if (this.sheetReader != null)
            {
                // Pulls the first chunk here; later chunks come from W.
                this.sheetReader.t();
            }
        }

        /// <summary>
        /// Stops the package through workbook.U first, then calls vN on each part and on the sheet
        /// reader, checking each for null.
        /// </summary>
        public void k()
        {
            if (workbook != null)
            {
                workbook.U();
            }

            if (workbookPart != null)
            {
                workbookPart.vN();
            }

            if (relationships != null)
            {
                relationships.vN();
            }

            if (sharedStrings != null)
            {
                sharedStrings.vN();
            }

            if (styles != null)
            {
                styles.vN();
            }

            if (sheetReader != null)
            {
                sheetReader.vN();
            }
        }

        /// <summary>
        /// Returns false when no sheet is open or when the reader's t reports false.
        /// </summary>
        public bool W()
        {
            bool more = sheetReader != null && sheetReader.t();
            return more;
        }

        /// <summary>
        /// Takes effect only while no dimension exists, so a range given to h wins over the one the
        /// sheet reports. For example, ww(1, 5, 1, 20) with nothing set stores those bounds and
        /// sends them to the handler, and a second call is ignored.
        /// </summary>
        public void ww(int firstColumn, int lastColumn, int firstRow, int lastRowIndex)
        {
            if (dimension == null)
            {
                this.dimension = new SheetDimension(firstColumn, lastColumn, firstRow, lastRowIndex);
                ApplyDimension(dimension);
            }
        }

        /// <summary>
        /// Falls back to SheetDimension.B when the sheet has reported no dimension.
        /// </summary>
        public void vb(int rowIndex)
        {
            if (dimension == null)
            {
                dimension = SheetDimension.B;
                ApplyDimension(dimension);
            }

            // Rows missing from the sheet are sent as empty arrays carrying only their number. For
            // example, lastRow 3 and rowIndex 6 give a gap of 3, so rows 4 and 5 go out empty
            // before row 6 is started.
            int gap = rowIndex - lastRow;
            if (gap > 1)
            {
                for (int offset = 0; offset < gap - 1; offset++)
                {
                    object[] emptyRow = new object[dimension.U + 1];
                    emptyRow[0] = lastRow + 1 + offset;
                    rowHandler.vi(emptyRow);
                }
            }

            // The new row is only buffered here; vK sends it.
            this.currentRow = new object[dimension.U + 1];
            this.currentRow[0] = rowIndex;
        }

        /// <summary>
        /// Sends the buffered row and records its number, which vb uses to compute the next gap.
        /// </summary>
        public void vK(int rowIndex)
        {
            rowHandler.vi(this.currentRow);
            lastRow = rowIndex;
        }

        /// <summary>
        /// Stores one value at currentRow[column], converted by cellType. Type s is a shared-string
        /// index, str is kept as it is, and b becomes a boolean. Any other type becomes a date, a
        /// double or the raw text, depending on the style and the options.
        /// </summary>
        public void Hw(int row, int column, object value, string styleIndex, string cellType)
        {
            object cell;
            int index;
            string formatType, format;
            System.DateTime date;
            double number;
            if (null == value)
            {
                return;
            }

            // Columns beyond the dimension's last column are dropped; the row is never grown to
            // fit them.
            if (column >= this.currentRow.Length)
            {
                return;
            }

            // With option e set, a string value that starts with # and passes WAe.d against
            // "FORMULA" leaves the slot empty.
            if (options != null && options.e)
            {
                if (value is string && ((string) value).StartsWith("#") && WAe.d("FORMULA", (string) value))
                {
                    return;
                }
            }

            if ("s".Equals(cellType))
            {
                // int.Parse throws on text that is not a number, and the exception reaches the
                // caller.
                index = int.Parse((string) value);
                cell = this.sharedStrings.t(index);
                this.currentRow[column] = cell;
            }
            else if ("str".Equals(cellType))
            {
                this.currentRow[column] = value;
            }
            else if ("b".Equals(cellType))
            {
                // Compares the value as an object, so only the string "1" yields true.
                cell = "1".Equals(value);
                this.currentRow[column] = cell;
            }
            else
            {
                if (styleIndex != null)
                {
                    // Resolves a style's format type once and caches it; later cells with the same
                    // style index take it from formatTypes.
                    if (formatTypes.ContainsKey(styleIndex))
                    {
                        formatType = formatTypes.F(styleIndex);
                    }
                    else
                    {
                        index = int.Parse(styleIndex);
                        format = styles.X(index);
                        formatType = WAe.I(format);
                        formatTypes.d(styleIndex, formatType);
                    }

                    if ("date".Equals(formatType))
                    {
                        // Parsed with the invariant culture. A value that does not parse throws
                        // here instead of falling back to text.
                        date = DateConverter.FromSerial(double.Parse((string) value, NumberFormatInfo.InvariantInfo), date1904);
                        cell = new HT(date);
                        this.currentRow[column] = cell;
                        return;
                    }
                }

                // Option Y keeps numeric cells as their raw text.
                if (options != null && options.Y)
                {
                    this.currentRow[column] = value;
                }
                else
                {
                    // Text that is not a number is kept as text, so the row is not lost.
                    try
                    {
                        number = double.Parse((string) value, NumberFormatInfo.InvariantInfo);
                        cell = number;
                    }
                    catch (System.Exception)
                    {
                        this.currentRow[column] = value;
                        return;
                    }

                    this.currentRow[column] = cell;
                }
            }
        }

        /// <summary>
        /// Tells the handler a column's format type: "s" when the column has no style, otherwise
        /// WAe.I of the style's format. Unlike Hw, it does not use the formatTypes cache.
        /// </summary>
        public void Eq(int column, string styleIndex)
        {
            string formatType;
            int index;
            string format;
            if (dimension == null)
            {
                dimension = SheetDimension.B;
                ApplyDimension(dimension);
            }

            formatType = "s";
            if (styleIndex != null)
            {
                index = int.Parse(styleIndex);
                format = styles.X(index);
                formatType = WAe.I(format);
            }

            rowHandler.EM(column, formatType);
        }

        /// <summary>
        /// Uses the parts the caller supplies as given. Each part that is still null is created
        /// from the package and loaded with c(). The date flag is then read from the workbook part,
        /// and the style cache starts empty.
        /// </summary>
        private void Initialize(WXP parts)
        {
            if (parts != null)
            {
                workbookPart = parts.d;
                relationships = parts.C;
                this.sharedStrings = parts.t;
                styles = parts.R;
            }

            if (workbookPart == null)
            {
                workbookPart = workbook.s();
                workbookPart.c();
            }

            if (relationships == null)
            {
                relationships = workbook.n();
                relationships.c();
            }

            if (sharedStrings == null)
            {
                sharedStrings = workbook.X();
                this.sharedStrings.c();
            }

            if (styles == null)
            {
                styles = workbook.k();
                styles.c();
            }

            if (workbookPart != null)
            {
                date1904 = workbookPart.o();
            }

            formatTypes = new iii<string, string>();
        }

        /// <summary>
        /// Sends the bounds to the handler and resets lastRow to the first row, so rows before that
        /// row are not padded. For example, first row 1 with data starting at row 3 gives a gap of
        /// 2 in vb, so one empty row 2 is sent.
        /// </summary>
        private void ApplyDimension(SheetDimension range)
        {
            if (range != null)
            {
                rowHandler.wy(dimension.h, dimension.U, dimension.K, dimension.y);
                lastRow = dimension.K;
            }
        }

        private static class DateConverter
        {
            /// <summary>
            /// Serials above 2.95846599e+06 return DateTime.MaxValue. Otherwise a 1904-based serial
            /// has 1462 added, a serial under 60 gains one, and the result goes to FromOADate. For
            /// example, serial 30 in a 1904 workbook becomes 1492, which the under-60 rule leaves
            /// alone.
            /// </summary>
            public static System.DateTime FromSerial(double serial, bool uses1904)
            {
                System.DateTime result;
                if (serial > 2.95846599e+06)
                {
                    result = System.DateTime.MaxValue;
                }
                else
                {
                    if (uses1904)
                    {
                        serial += 1462d;
                    }

                    if (serial < 60d)
                    {
                        serial++;
                    }

                    result = FromOADate(serial);
                }

                return result;
            }

            /// <summary>
            /// Rounds the day count to whole milliseconds, with halves going away from zero, then
            /// adds daysTo1899 days and scales to ticks. For example, 1.5 gives 129600000 ms;
            /// adding 59926435200000 ms and multiplying by 10000 gives the tick count.
            /// </summary>
            public static System.DateTime FromOADate(double value)
            {
                int millisecondsPerDay = 86400000;
                long ticksPerMillisecond = 10000L;
                long ticksPerDay = 864000000000L;
                int daysTo1899 = 693593;
                long epochTicks = (long) daysTo1899 * ticksPerDay;
                long milliseconds = (long) (value * millisecondsPerDay + ((value >= 0d) ? 0.5 : (-0.5)));
                System.DateTime result;
                if (milliseconds < 0L)
                {
                    // For negative values the time fraction counts forward from the start of the
                    // day. For example, -1.25 gives -108000000 ms with remainder -21600000;
                    // subtracting twice the remainder leaves -64800000, which is one day back plus
                    // six hours.
                    milliseconds -= milliseconds % millisecondsPerDay * 2L;
                }

                milliseconds += epochTicks / ticksPerMillisecond;
                milliseconds *= ticksPerMillisecond;
                result = new System.DateTime(milliseconds);
                return result;
            }
        }
    }
}
