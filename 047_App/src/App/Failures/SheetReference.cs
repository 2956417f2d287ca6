/*
 * Parses text of the form sheet, then '#' or '!', then a range, into a sheet name and a
 * CellRange3. It returns null when the text has neither separator or when any step of parsing
 * throws.
 */
using System;

namespace App.Failures
{
    internal sealed class SheetReference
    {
        public readonly CellRange3 Bounds;
        public readonly string SheetName;
        public readonly bool IsWholeSheet;

        private SheetReference(string sheetName, CellRange3 bounds)
        {
            SheetName = sheetName;
            Bounds = bounds;
            // Every instance gets true here, whatever range was parsed.
            IsWholeSheet = true;
        }

        private static bool HasSheetPrefix(string text)
        {
            return text != null && (text.IndexOf("#") != -1 || text.IndexOf("!") != -1);
        }

        public static SheetReference Parse(string text)
        {
            if (!HasSheetPrefix(text))
            {
                return null;
            }

            try
            {
                // '#' is used as the separator when present; '!' is used only when there is no
                // '#'.
                int separator = text.IndexOf("#");
                if (separator == -1)
                {
                    separator = text.IndexOf("!");
                }

                string sheet = PathUtil.Substring(text, 0, separator);
                sheet = RangeHelpers.UnquoteSheetName(sheet);

                string range = PathUtil.Substring(text, separator + 1);
                string[] parts = StringUtil2.Split(range, ":");

                int[] start = new int[2];
                int startIndex = 0;
                int endIndex = 1;
                int first = 0;
                int second = 1;

                start = RangeHelpers.ParseCell(parts[startIndex]);
                // A single cell with no ':' uses the same text for both start and end.
                if (parts.Length == 1)
                {
                    endIndex = 0;
                }

                int[] end = new int[2];
                // "**" sets both end values to -1. "*N" sets element 0 to N and element 1 to -1.
                // "X*" sets element 1 to the column of X and element 0 to -1. Anything else is
                // parsed as a cell.
                if (parts[endIndex].Equals("**"))
                {
                    end[first] = -1;
                    end[second] = -1;
                }
                else if (parts[endIndex].StartsWith("*"))
                {
                    end[second] = -1;
                    string rowText = parts[endIndex].Substring(1);
                    end[first] = int.Parse(rowText);
                }
                else if (parts[endIndex].EndsWith("*"))
                {
                    string columnText = parts[endIndex].Substring(0, parts[endIndex].Length - 1);
                    end[second] = RangeHelpers.ParseColumn(columnText);
                    end[first] = -1;
                }
                else
                {
                    end = RangeHelpers.ParseCell(parts[endIndex]);
                }

                // Element 1 of start and end fills the first two constructor arguments and element
                // 0 fills the last two.
                return new SheetReference(sheet, new CellRange3(start[second], end[second], start[first], end[first]));
            }
            catch (Exception)
            {
                // A malformed range, such as a non-numeric row after '*', ends up here, and the
                // caller then treats the text as a plain name.
                return null;
            }
        }
    }
}
