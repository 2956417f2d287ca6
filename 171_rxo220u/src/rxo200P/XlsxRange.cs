/*
 * Parses a sheet-qualified reference such as Sheet!A1:C5 or Sheet#A1:C5 into an unquoted sheet
 * name and a CellRange of column and row bounds. An end written with "*" leaves that bound as -1.
 * Text without "#" or "!", and any text that fails to parse, gives null rather than an exception.
 */
using System;

namespace rxo200P
{
    internal sealed class XlsxRange
    {

        public static XlsxRange Parse(string reference)
        {
            if (!IsReference(reference))
            {
                return null;
            }
            try
            {
                // "#" takes precedence, so when both separators appear, the text is split at the
                // "#".
                int separator = reference.IndexOf("#");
                if (separator == -1)
                {
                    separator = reference.IndexOf("!");
                }
                string sheetName = iPV.A(reference, 0, separator);
                sheetName = XlsxUtils.UnquoteSheetName(sheetName);
                string cells = iPV.V(reference, separator + 1);
                string[] parts = LF.Dn(cells, ":");
                int startPart = 0;
                int endPart = 1;
                // ParseCellReference returns the row in slot 0 and the column in slot 1, and these
                // two indexes pick the slots in start and end.
                int rowIndex = 0;
                int columnIndex = 1;
                int[] start = XlsxUtils.ParseCellReference(parts[startPart]);
                // A single cell such as S!B3 uses the same part as its end, which gives columns 2
                // to 2 and rows 3 to 3.
                if (parts.Length == 1)
                {
                    endPart = 0;
                }
                int[] end = new int[2];
                // "**" leaves both the end row and the end column as -1.
                if (parts[endPart].Equals("**"))
                {
                    end[rowIndex] = -1;
                    end[columnIndex] = -1;
                }
                else if (parts[endPart].StartsWith("*"))
                {
                    // A form such as "*5" fixes the end row at 5 and leaves the end column as -1.
                    // A form such as "C*" in the next branch fixes the end column at 3 and leaves
                    // the end row as -1.
                    end[columnIndex] = -1;
                    string rowText = parts[endPart].Substring(1);
                    end[rowIndex] = int.Parse(rowText);
                }
                else if (parts[endPart].EndsWith("*"))
                {
                    string columnText = parts[endPart].Substring(0, parts[endPart].Length - 1);
                    end[columnIndex] = XlsxUtils.ColumnNumber(columnText);
                    end[rowIndex] = -1;
                }
                else
                {
                    end = XlsxUtils.ParseCellReference(parts[endPart]);
                }
                // The columns are passed before the rows: start column, end column, start row, end
                // row.
                return new XlsxRange(sheetName, new CellRange(start[columnIndex], end[columnIndex], start[rowIndex], end[rowIndex]));
            }
            catch (Exception)
            {
                // Bad text after "*", an invalid cell character or a badly quoted sheet name all
                // end here as null.
                return null;
            }
        }

        public readonly CellRange Bounds;

        public readonly string SheetName;

        /// <summary>
        /// The only constructor sets this, so every parsed range reports true.
        /// </summary>
        public readonly bool IsRange;

        private static bool IsReference(string reference)
        {
            return (reference != null) && ((reference.IndexOf("#") != -1) || (reference.IndexOf("!") != -1));
        }

        private XlsxRange(string sheetName, CellRange bounds)
        {
            this.SheetName = sheetName;
            this.Bounds = bounds;
            this.IsRange = true;
        }
    }
}
