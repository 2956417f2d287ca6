/*
 * Static helpers for spreadsheet-style cell data: they convert between A1-style references and
 * zero-based row and column indices, map style attribute strings to integer codes and back, escape
 * and unescape XML text, and measure text with a font. The central method n turns a raw cell value
 * into display text. It parses the value with the invariant culture, branches on a category name
 * and an exact format string, and passes work to Y, j and p to read decimal places, to l to round,
 * to ApproximateFraction for fractions and to FormatDate for dates. All lookup data sits in static
 * fields that the static constructor fills once, and the shown methods only read those fields.
 */
using System;

namespace rxo220u
{
   sealed class WSd
   {
      /// <summary>
      /// Nineteen date/time pattern strings in a letter syntax (EEE day name, MMM month name, HH
      /// hour, Z zone), filled by the static constructor.
      /// </summary>
      public static String[] a;
      public static double L;
      public static double s;
      /// <summary>
      /// Full English month names with index 0 for January; FormatDate indexes this array with
      /// month - 1.
      /// </summary>
      public static String[] dux;
      /// <summary>
      /// Three-letter month abbreviations indexed like dux; FormatDate also takes just the first
      /// letter of an entry for the mmmmm formats.
      /// </summary>
      public static String[] W;
      /// <summary>
      /// Day names starting at Sunday, so FormatDate's weekDay - 1 (built from DayOfWeek, where
      /// Sunday is 0) selects the right entry.
      /// </summary>
      public static String[] duy;
      public static String duz;
      public static String dva;
      public static String dvb;
      public static String H;
      public static String dvc;

      /// <summary>
      /// PK compares whole tokens against these; a token equal to one of them marks the format as a
      /// date/time format.
      /// </summary>
      private static String[] amPmTokens;
      /// <summary>
      /// Whole-token markers that make PK count a format as numeric; the match is exact and
      /// case-sensitive through ContainsToken.
      /// </summary>
      private static String[] exponentTokens;

      /// <summary>
      /// A(int) and C(double) use this, so numbers come out with a '.' decimal separator whatever
      /// the machine's culture is.
      /// </summary>
      private static System.Globalization.CultureInfo invariant;

      private static int[] widthTable1;
      private static int[] widthTable2;
      private static int[] widthTable3;
      private static int[] widthTable4;
      private static int[] widthTable5;
      private static int[] widthTable6;
      private static int[] widthTable7;
      private static int[] widthTable8;

      /// <summary>
      /// Runs once, before any static member is first used, so every table below is ready before G,
      /// n, FormatDate or PK reads it.
      /// </summary>
      static WSd()
      {
         a = new String[19];
         a[0] = "EEE, d MMM yy HH:mm:ss Z";
         a[1] = "EEE, d MMM yyyy HH:mm:ss Z";
         a[2] = "d MMM yy HH:mm:ss Z";
         a[3] = "d MMM yyyy HH:mm:ss Z";
         a[4] = "MM/dd/yyyy HH:mm:ss";
         a[5] = "EEEE, MMMM dd, yyyy h:mm:ss a";
         a[6] = "yyyy'-'MM'-'dd'T'HH':'mm':'ss";
         a[7] = "yyyy'-'MM'-'dd HH':'mm':'ss'Z'";
         a[8] = "M/d/yyyy hh:mm:ss a";
         a[9] = "M/d/yyyy hh:mm a";
         a[10] = "EEEE, MMMM dd, yyyy h:mm:ss a";
         a[11] = "EEEE, MMMM dd yyyy h:mm a";
         a[12] = "yyMMddHHmmssZ";
         a[13] = "yyyyMMddHHmmssZ";
         a[14] = "yyyyMMddHHmmss'Z'";
         a[15] = "yyMMddHHmmss'Z'";
         a[16] = "yyMMddHHmmsszzzz";
         a[17] = "yyyyMMddHHmmsszzzz";
         a[18] = "dd-MMM-yyyy HH:mm:ss";
            L = 15d;
            s = 8.43;
            // Order matters: dux must run January to December because callers index it with a
            // 1-based month minus one.
            dux = new String[12];
            dux[0] = "January";
            dux[1] = "February";
            dux[2] = "March";
            dux[3] = "April";
            dux[4] = "May";
            dux[5] = "June";
            dux[6] = "July";
            dux[7] = "August";
            dux[8] = "September";
            dux[9] = "October";
            dux[10] = "November";
            dux[11] = "December";
            W = new String[12];
            W[0] = "Jan";
            W[1] = "Feb";
            W[2] = "Mar";
            W[3] = "Apr";
            W[4] = "May";
            W[5] = "Jun";
            W[6] = "Jul";
            W[7] = "Aug";
            W[8] = "Sep";
            W[9] = "Oct";
            W[10] = "Nov";
            W[11] = "Dec";
            // Must begin at Sunday to line up with the DayOfWeek values that FormatDate shifts by
            // one.
            duy = new String[7];
            duy[0] = "Sunday";
            duy[1] = "Monday";
            duy[2] = "Tuesday";
            duy[3] = "Wednesday";
            duy[4] = "Thursday";
            duy[5] = "Friday";
            duy[6] = "Saturday";
          duz = pO.FM(new byte[] { 229, 174, 139, 228, 189, 147 });
          dva = pO.FM(new byte[] { 239, 188, 173, 239, 188, 179, 32, 239, 188, 176, 227, 130, 180, 227, 130, 183, 227, 131, 131, 227, 130, 175 });
          dvb = pO.FM(new byte[] { 229, 185, 180 });
          H = pO.FM(new byte[] { 230, 156, 136 });
          dvc = pO.FM(new byte[] { 230, 151, 165 });
          // These four spellings are the only AM/PM forms PK recognises; any other case or
          // spelling is not treated as a date marker.
          amPmTokens = new String[4];
            amPmTokens[0] = "AM/PM";
            amPmTokens[1] = "am/pm";
            amPmTokens[2] = "A/P";
            amPmTokens[3] = "a/p";
            // "E" and "e" sit here as whole tokens as well as in PK's first-character list, so a
            // lone exponent letter counts as numeric either way.
            exponentTokens = new String[6];
            exponentTokens[0] = "E+";
            exponentTokens[1] = "E-";
            exponentTokens[2] = "e+";
            exponentTokens[3] = "e-";
            exponentTokens[4] = "E";
            exponentTokens[5] = "e";
            invariant = System.Globalization.CultureInfo.InvariantCulture;
            widthTable1 = new int[] {
0, 1, 1, 1, 1, 3, 3, 4, 4, 5, 7, 7, 8, 8, 9, 9, 11, 11, 12, 13, 13
            , 15, 15, 16, 16, 17, 17, 19, 20, 20, 21, 21, 23, 23, 24, 24, 25, 25, 27, 28, 28, 29, 29
            , 31, 31, 32, 32, 33, 35, 35, 36, 36, 37, 37, 39, 39, 40, 41, 41, 43, 43, 44, 44, 45, 45
            , 47, 48, 48, 49, 49, 51, 51, 52, 52, 53, 55, 55, 56, 56, 57, 57, 59, 59, 60, 61, 61, 63
            , 63, 64, 64, 65, 65, 67, 68, 68, 69, 69, 71, 71, 72, 72 };
         widthTable2 = new int[] {
0, 1, 1, 1, 1, 3, 3, 4, 4, 5, 5, 7, 7, 8, 8, 9, 9, 11, 11, 12, 12, 13, 13, 15, 15, 16, 16, 17
            , 17, 19, 19, 20, 20, 21, 21, 23, 23, 24, 24, 25, 25, 27, 27, 28, 28, 29, 29, 31, 31, 32, 32, 33
            , 33, 35, 35, 36, 36, 37, 37, 39, 39, 40, 40, 41, 41, 43, 43, 44, 44, 45, 45, 47, 47, 48, 48, 49
            , 49, 51, 51, 52, 52, 53, 53, 55, 55, 56, 56, 57, 57, 59, 59, 60, 60, 61, 61, 63, 63, 64, 64, 65
            , 65 };
         widthTable3 = new int[] {
0, 1, 1, 1, 1, 3, 3, 4, 4, 5, 5, 5, 7, 8, 8, 8, 9, 9, 11, 11, 12, 12, 12, 15, 15, 16, 16, 17, 17
            , 19, 19, 20, 20, 21, 21, 23, 23, 24, 24, 25, 25, 27, 27, 28, 28, 29, 29, 31, 31, 32, 32, 33, 33
            , 35, 35, 36, 36, 37, 37, 39, 39, 40, 40, 41, 41, 43, 43, 44, 44, 45, 45, 47, 47, 48, 48, 49, 49
            , 51, 51, 52, 52, 53, 53, 55, 55, 56, 56, 57, 57, 59, 59, 60, 60, 61, 61, 63, 63, 64, 64, 65, 65 };
         widthTable4 = new int[] {
0, 1, 1, 1, 1, 3, 3, 4, 4, 5, 7, 7, 8, 8, 9, 9, 11, 11, 12, 13, 13, 15, 15, 16, 16, 17, 17, 19, 20
            , 20, 21, 21, 23, 23, 24, 24, 25, 27, 27, 28, 28, 29, 29, 31, 31, 32, 33, 33, 35, 35, 36, 36, 37
            , 37, 39, 40, 40, 41, 41, 43, 43, 44, 44, 45, 47, 47, 48, 48, 49, 49, 51, 51, 52, 53, 53, 55, 55
            , 56, 56, 57, 59, 59, 60, 60, 61, 61, 63, 63, 64, 65, 65, 67, 67, 68, 68, 69, 69, 71, 72, 72, 73 };
         widthTable5 = new int[] {
0, 2, 4, 5, 6, 9, 10, 12, 13, 14, 17, 18, 20, 21, 24, 25, 26, 28, 29, 32, 32, 33, 34, 37, 38
            , 40, 41, 42, 45, 46, 48, 49, 52, 53, 54, 56, 57, 60, 61, 62, 62, 65, 66, 68, 69, 70, 73, 74, 76
            , 77, 80, 81, 82, 84, 85, 88, 89, 90, 92, 94, 94, 96, 97, 98, 101, 102, 104, 105, 108, 109, 110
            , 112, 113, 116, 117, 118, 120, 122, 124, 125, 125, 126, 129, 130, 132, 133, 136, 137, 138, 140
            , 141, 144, 145, 146, 148, 150, 152, 153, 154, 156, 157 };
         widthTable6 = new int[] {
0, 2, 4, 5, 6, 9, 10, 12, 13, 14, 17, 18, 20, 21, 21, 24, 25, 26, 28, 29, 32, 33, 34, 36, 38, 40
            , 41, 42, 42, 45, 46, 48, 49, 50, 53, 54, 56, 57, 58, 61, 62, 64, 64, 66, 68, 69, 70, 72, 74, 76
            , 77, 78, 80, 82, 84, 85, 86, 86, 89, 90, 92, 93, 96, 97, 98, 100, 101, 104, 105, 106, 108, 108
            , 110, 112, 113, 114, 116, 118, 120, 121, 122, 125, 126, 128, 129, 129, 132, 133, 134, 136, 137
            , 140, 141, 142, 144, 145, 148, 149, 150, 150, 153 };
         widthTable7 = new int[] {
0, 2, 4, 5, 6, 8, 9, 9, 12, 13, 14, 16, 17, 18, 18, 21, 22, 24, 25, 26, 28, 28, 30, 32, 33, 34, 36
            , 37, 38, 40, 41, 42, 44, 45, 46, 48, 49, 50, 52, 53, 54, 56, 57, 57, 60, 61, 62, 64, 65, 66, 66
            , 69, 70, 72, 73, 74, 76, 76, 78, 80, 81, 82, 84, 85, 85, 88, 89, 90, 92, 93, 94, 94, 97, 98, 100
            , 101, 102, 104, 104, 106, 108, 109, 110, 112, 113, 113, 116, 117, 118, 120, 121, 122, 124, 125
            , 126, 128, 129, 130, 132, 133, 134 };
         widthTable8 = new int[] {
0, 2, 4, 5, 6, 9, 10, 12, 13, 16, 17, 18, 20, 20, 22, 24, 25, 26, 29, 30, 32, 33, 34, 37, 38, 38
            , 40, 42, 44, 45, 46, 49, 50, 52, 53, 54, 57, 58, 58, 60, 62, 64, 65, 66, 68, 70, 72, 73, 74, 77,
            78, 78, 80, 82, 84, 85, 86, 88, 90, 92, 93, 94, 97, 98, 98, 100, 102, 104, 105, 106, 108, 110, 112,
            113, 114, 117, 117, 118, 120, 121, 124, 125, 126, 128, 130, 132, 133, 134, 137, 137, 138, 140, 141,
            144, 145, 146, 148, 150, 152, 153, 154 };
      }

      /// <summary>
      /// Splits an A1 reference into zero-based row and column and packs them into one long, with
      /// the row in the high 32 bits and the column in the low 32. For example, "B3" gives column 2
      /// - 1 = 1 and row 3 - 1 = 2, so the result is (2 &lt;&lt; 32) | 1. Letters may be upper or
      /// lower case. Parsing stops at the first character that does not fit, so "$A$1" and "" both
      /// give row -1 and column -1, which packs to -1L.
      /// </summary>
      public static long G(String reference)
      {
         int column = 0;
         int row = 0;
         int ch;
         int pos = 0;
         while (pos < reference.Length)
         {
            ch = reference[pos];
            if (ch >= 97 && ch <= 122)
            {
               // Bijective base 26 with no zero digit, so A is 1 and Z is 26. For "AA" the value
               // goes 1, then 1*26 + 1 = 27, and 27 becomes 26 after the decrement below.
               column = column * 26 + ch - 97 + 1;
            }
            else if (ch >= 65 && ch <= 90)
            {
               column = column * 26 + ch - 65 + 1;
            }
            else
            {
               break;
            }

            ++pos;
         }

         // Turns the 1-based column into a zero-based one; a reference with no letters ends up at
         // -1.
         --column;
         while (pos < reference.Length)
         {
            ch = reference[pos];
            if (ch >= 48 && ch <= 57)
               row = row * 10 + reference[pos] - 48;
            else
               break;
            ++pos;
         }

         // The same 1-based to zero-based shift for the row; no digits gives -1.
         --row;
         // Masking the column to 32 bits stops a negative column from sign-extending over the row
         // bits. Callers can recover the parts as (int)(result >> 32) for the row and (int)result
         // for the column.
         long result = (row & 0xffffffffL) << 32 | column & 0xffffffffL;
         return result;
      }

      /// <summary>
      /// Reads only the leading letters and returns the zero-based column, so "c5" gives 2 and a
      /// string with no leading letter gives -1; anything after the letters is ignored.
      /// </summary>
      public static int h(String reference)
      {
         int pos = 0;
         int length = reference.Length;
         char ch = '\0';
         int column = 0;
         while (pos < length)
         {
            ch = reference[pos++];
            if (ch >= 'a' && ch <= 'z')
            {
               column = column * 26 + ch - 97 + 1;
            }
            else if (ch >= 'A' && ch <= 'Z')
            {
               column = column * 26 + ch - 65 + 1;
            }
            else
            {
               break;
            }
         }

         int result = column - 1;
         return result;
      }

      /// <summary>
      /// Returns true, meaning invalid, when any of the four values read from range is below zero;
      /// the -1 that G and h return for unparsable parts fails this test.
      /// </summary>
      public static bool K(WSW range)
      {
         bool invalid = range.S() < 0 || range.K() < 0 || range.i() < 0 || range.O() < 0;
         return invalid;
      }

      /// <summary>
      /// Checks that a zero-based position lies inside a grid whose upper bounds maxRow and
      /// maxColumn are inclusive; a negative row or column is always outside.
      /// </summary>
      public static bool d(int maxRow, int maxColumn, int row, int column)
      {
         if (row < 0 || row > maxRow)
            return false;
         if (column >= 0 && column <= maxColumn)
            return true;
         return false;
      }

      /// <summary>
      /// Turns a zero-based column index into letters, the inverse of h. The letters come out least
      /// significant first, so each one is passed to No at position 0 to build the name from the
      /// end. A column of -1 or less skips the loop.
      /// </summary>
      public static String E(int column)
      {
         int digit = 0;
         ckS builder = new ckS();
         builder.U(0);
         // Shifts to the 1-based bijective numbering that G and h undo with their decrement.
         ++column;
         while (column > 0)
         {
            digit = column % 26;
            // A remainder of 0 stands for Z (26) because this numbering has no zero digit. Column
            // 25 becomes 26, 26 % 26 = 0 maps to 26 and gives "Z", and (26 - 26) / 26 = 0 ends the
            // loop. Column 26 becomes 27, which gives 'A' with a carry of 1, then another 'A', so
            // the result is "AA".
            digit = digit == 0 ? 0x1a : digit;
            column = (column - digit) / 26;
            builder.No(0, (char)(65 + digit - 1));
         }

         String name = builder.ToString();
         return name;
      }

      /// <summary>
      /// Builds an A1 reference from zero-based indices, so (2, 1) gives "B3"; the row is shown
      /// 1-based.
      /// </summary>
      public static String E(int row, int column)
      {
         String reference = E(column);
         reference += (row+1);
         String result = reference;
         return result;
      }

      /// <summary>
      /// Joins two cell references with a colon, as in "A1:C5" for (0, 0, 4, 2).
      /// </summary>
      public static String l(int firstRow, int firstColumn, int lastRow, int lastColumn)
      {
         String range = E(firstRow, firstColumn) + ":" + E(lastRow, lastColumn);
         return range;
      }

      /// <summary>
      /// When pO.YF accepts the format the result is empty and String.Format is not called.
      /// Otherwise String.Format throws FormatException if the format refers to an index beyond
      /// args.
      /// </summary>
      public static String A(String format, params String[] args)
      {
         string result;
         if (pO.YF(format))
            result = "";
         else
            result = String.Format(format, args);
         return result;
      }

      public static String A(int value)
      {
         String text = value.ToString(invariant);
         return text;
      }

      public static String C(double value)
      {
         String text = value.ToString(invariant);
         return text;
      }

      /// <summary>
      /// Maps a cell type code to its short attribute value; b(String) maps it back. Codes 0 to 5
      /// survive the round trip, and any other code gives "", which b reads as 1.
      /// </summary>
      public static String q(int type)
      {
         String name;
         switch (type)
         {
            case 1:
               name = "n";
               break;
            case 0:
               name = "s";
               break;
            case 2:
               name = "b";
               break;
            case 3:
               name = "e";
               break;
            case 4:
               name = "str";
               break;
            case 5:
               name = "inlineStr";
               break;
            default:
               name = "";
               break;
         }

         return name;
      }

      /// <summary>
      /// An empty type and any unknown text both map to 1, the same code as "n", so a missing type
      /// attribute is read as numeric.
      /// </summary>
      public static int b(String type)
      {
         if (type.Equals("") || type.Equals("n"))
            return 1;
         if (type.Equals("s"))
            return 0;
         if (type.Equals("b"))
            return 2;
         if (type.Equals("str"))
            return 4;
         if (type.Equals("e"))
            return 3;
         if (type.Equals("inlineStr"))
            return 5;
         return 1;
      }

      /// <summary>
      /// Builds a self-closing XML element from "key=value;key=value" text and leaves out every
      /// pair whose value is empty. For example, ("color", "rgb=FF0000;theme=") gives &lt;color
      /// rgb="FF0000"/&gt;. Only the exact all-empty string tested here gives ""; other inputs
      /// whose values are all empty still give "&lt;tag/&gt;".
      /// </summary>
      public static String U(String tag, String attributes)
      {
         if (attributes.Equals("") || attributes.Equals("auto=;indexed=;rgb=;tint=;theme="))
            return "";
         ckS builder = new ckS();
         builder.Mg("<" + tag);
         String[] pairs = cuZ.q(attributes, ";");
         int index = 0;
         while (index < pairs.Length)
         {
            // Only the text between the first and second '=' is used as the value, and a pair with
            // no '=' has a single part and is skipped.
            String[] pair = pairs[index].Split('=');
            if (pair.Length >= 2 && !pair[1].Equals(""))
               builder.Mg(A(" {0}=\"{1}\"", pair[0], pair[1]));
            ++index;
         }

         builder.Mg("/>");
         return builder.ToString();
      }

      /// <summary>
      /// Turns a border style name into a code from 0 to 13; R is the inverse. Empty, "none" and
      /// any unknown name all give 0.
      /// </summary>
      public static int m(String style)
      {
         if (style.Equals("") || style.Equals("none"))
            return 0;
         if (style.Equals("thin"))
            return 1;
         if (style.Equals("medium"))
            return 2;
         if (style.Equals("dashed"))
            return 3;
         if (style.Equals("dotted"))
            return 4;
         if (style.Equals("thick"))
            return 5;
         if (style.Equals("double"))
            return 6;
         if (style.Equals("hair"))
            return 7;
         if (style.Equals("mediumDashed"))
            return 8;
         if (style.Equals("dashDot"))
            return 9;
         if (style.Equals("mediumDashDot"))
            return 10;
         if (style.Equals("dashDotDot"))
            return 11;
         if (style.Equals("mediumDashDotDot"))
            return 12;
         if (style.Equals("slantDashDot"))
            return 13;
         return 0;
      }

      /// <summary>
      /// The inverse of m. Unknown codes fall back to "none", so m(R(x)) is 0 for any x outside 0
      /// to 13.
      /// </summary>
      public static String R(int style)
      {
         String name;
         switch (style)
         {
            case 0:
               name = "none";
               break;
            case 1:
               name = "thin";
               break;
            case 2:
               name = "medium";
               break;
            case 3:
               name = "dashed";
               break;
            case 4:
               name = "dotted";
               break;
            case 5:
               name = "thick";
               break;
            case 6:
               name = "double";
               break;
            case 7:
               name = "hair";
               break;
            case 8:
               name = "mediumDashed";
               break;
            case 9:
               name = "dashDot";
               break;
            case 11:
               name = "dashDotDot";
               break;
            case 10:
               name = "mediumDashDot";
               break;
            case 12:
               name = "mediumDashDotDot";
               break;
            case 13:
               name = "slantDashDot";
               break;
            default:
               name = "none";
               break;
         }

         return name;
      }

      /// <summary>
      /// Packs two "0"/"1" flags into a code from 0 to 3, with first as bit 0 and second as bit 1.
      /// An empty flag counts as "0", and any other text makes the whole result 0.
      /// </summary>
      public static int i(String first, String second)
      {
         if (first.Equals(""))
            first = "0";
         if (second.Equals(""))
            second = "0";
         if (first.Equals("0") && second.Equals("0"))
            return 0;
         if (first.Equals("1") && second.Equals("0"))
            return 1;
         if (first.Equals("0") && second.Equals("1"))
            return 2;
         if (first.Equals("1") && second.Equals("1"))
            return 3;
         return 0;
      }

      /// <summary>
      /// Turns an underline name into a code from 0 to 4; an empty or unknown name gives 0, the
      /// same as "none".
      /// </summary>
      public static int T(String underline)
      {
         if (underline.Equals("") || underline.Equals("none"))
            return 0;
         if (underline.Equals("single"))
            return 1;
         if (underline.Equals("double"))
            return 2;
         if (underline.Equals("singleAccounting"))
            return 3;
         if (underline.Equals("doubleAccounting"))
            return 4;
         return 0;
      }

      /// <summary>
      /// Combines a 0/1 flag with a vertical alignment name. The codes are 0/1 when there is no
      /// alignment, 2/3 for superscript/subscript with the flag at 0, and 4/5 with the flag at 1.
      /// An empty flag counts as "0". Any other alignment text, such as "baseline", gives 0
      /// whatever the flag is.
      /// </summary>
      public static int K(String flag, String verticalAlign)
      {
         if (flag.Equals(""))
            flag = "0";
         if (flag.Equals("0") && verticalAlign.Equals(""))
            return 0;
         if (flag.Equals("1") && verticalAlign.Equals(""))
            return 1;
         if (flag.Equals("0") && verticalAlign.Equals("superscript"))
            return 2;
         if (flag.Equals("0") && verticalAlign.Equals("subscript"))
            return 3;
         if (flag.Equals("1") && verticalAlign.Equals("superscript"))
            return 4;
         if (flag.Equals("1") && verticalAlign.Equals("subscript"))
            return 5;
         return 0;
      }

      /// <summary>
      /// An empty name is treated as "bottom", so both give 0, as does any name not in the list.
      /// </summary>
      public static int z(String vertical)
      {
         if (vertical.Equals(""))
            vertical = "bottom";
         if (vertical.Equals("bottom"))
            return 0;
         if (vertical.Equals("top"))
            return 1;
         if (vertical.Equals("center"))
            return 2;
         if (vertical.Equals("justify"))
            return 3;
         if (vertical.Equals("distributed"))
            return 4;
         return 0;
      }

      /// <summary>
      /// An empty name is treated as "general", giving 0; unknown names also give 0.
      /// </summary>
      public static int PG(String horizontal)
      {
         if (horizontal.Equals(""))
            horizontal = "general";
         if (horizontal.Equals("general"))
            return 0;
         if (horizontal.Equals("left"))
            return 1;
         if (horizontal.Equals("center"))
            return 2;
         if (horizontal.Equals("right"))
            return 3;
         if (horizontal.Equals("fill"))
            return 4;
         if (horizontal.Equals("justify"))
            return 5;
         if (horizontal.Equals("centerContinuous"))
            return 6;
         if (horizontal.Equals("distributed"))
            return 7;
         return 0;
      }

      /// <summary>
      /// The inverse of PG, except that code 0 gives "" instead of "general", so the default writes
      /// no value. Codes outside 0 to 7 give "general".
      /// </summary>
      public static String PP(int horizontal)
      {
         String name;
         switch (horizontal)
         {
            case 0:
               name = "";
               break;
            case 1:
               name = "left";
               break;
            case 2:
               name = "center";
               break;
            case 3:
               name = "right";
               break;
            case 4:
               name = "fill";
               break;
            case 5:
               name = "justify";
               break;
            case 6:
               name = "centerContinuous";
               break;
            case 7:
               name = "distributed";
               break;
            default:
               name = "general";
               break;
         }

         return name;
      }

      /// <summary>
      /// The inverse of z with the same pattern: code 0 gives "" and unknown codes give "bottom".
      /// </summary>
      public static String Pv(int vertical)
      {
         String name;
         switch (vertical)
         {
            case 0:
               name = "";
               break;
            case 1:
               name = "top";
               break;
            case 2:
               name = "center";
               break;
            case 3:
               name = "justify";
               break;
            case 4:
               name = "distributed";
               break;
            default:
               name = "bottom";
               break;
         }

         return name;
      }

      /// <summary>
      /// Calls V with index + 10 when index is not below O(), which leaves ten slots of headroom
      /// past the index asked for.
      /// </summary>
      public static void T(cup list, int index)
      {
         if (index >= list.O())
            list.V((index + 10));
      }

      /// <summary>
      /// Turns a raw cell value into display text for a category name and an exact format code.
      /// Matching is by full string equality against a fixed list of format codes, and the format
      /// text is compared in its XML-escaped form (with &amp;quot; entities). When nothing matches,
      /// the original value comes back. The decimal and group separators come from the current
      /// culture, because string.Format is called without a provider.
      /// </summary>
      public static String n(String category, String format, String value, bool dateOption)
      {
         // Values that do not parse as an invariant-culture double are returned as they are, so
         // text cells pass through without change. Because of this check, value is not empty
         // below.
         if (PJ(value) == false)
            return value;
         String result = "";
         double number;
         double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number);
         // Handled before the sign is taken off. "0" rounds half away from zero, so 2.5 gives "3"
         // and -2.5 gives "-3"; an empty format prints the full double.
         if (format.Equals("") || format.Equals("0"))
            return format.Equals("0") ? Math.Round(number, MidpointRounding.AwayFromZero).ToString() : (number).ToString();
         if (format.Equals("@"))
            return value;
         // The sign is taken off here and number is parsed again as the magnitude, because l
         // rounds correctly only for non-negative values. Each branch below then adds back a minus
         // sign or parentheses as its format requires.
         bool positive = true;
         if (value[0] == '-')
         {
            positive = false;
            value = cuZ.l(value, 1);
            double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number);
         }

         if (category.Equals("Number"))
         {
            int[] style = new int[1];
            int[] digits = new int[1];
            // For example, format "0.000_);\(0.000\)" gives style 2 and digits 3. A value of
            // -1.2346 becomes 1.2346, l rounds it to 1.235, the pattern "0.000" prints "1.235",
            // and style 2 wraps it as "(1.235)".
            if (Y(format, style, digits))
            {
               String pattern = "0.";
               int index = 0;
               while (index < digits[0])
               {
                  pattern += "0";
                  ++index;
               }

               number = l(number, digits[0]);
               result = string.Format("{0:" + pattern + "}", number);
               if (style[0] == 0)
                  return positive ? result : "-" + result;
               // Style 1 is the [Red] variant, which shows no sign at all for negatives.
               if (style[0] == 1)
                  return result;
               return (positive ? result : "(" + result + ")");
            }

            if (format.Equals("#,##0") || format.Equals("#,##0_);(#,##0)"))
            {
               // Rounds half up to a whole number before N0 formatting, so 1234.5 is shown as
               // 1,235 in a culture that groups with commas.
               number = l(number, 0);
               // "{0:N0}" uses the current culture's group separator with no decimals, so the
               // displayed text depends on the machine's culture settings.
               result = string.Format("{0:N0}", number);
               if (format.Equals("#,##0"))
                  return positive ? result : "-" + result;
               return positive ? result : "(" + result + ")";
            }

            if (format.Equals("#,##0.00") || format.Equals("#,##0.00;[Red]#,##0.00") || format.Equals("#,##0.00_);(#,##0.00)") || format.Equals("#,##0.00_);[Red](#,##0.00)") || format.Equals("_(* #,##0.00_);_(* \\(#,##0.00\\);_(* &quot;-&quot;??_);_(@_)"))
            {
               // No l rounding here: "{0:N}" rounds to the current culture's default number of
               // decimals by itself.
               result = string.Format("{0:N}", number);
               if (format.Equals("#,##0.00"))
                  return positive ? result : "-" + result;
               if (format.Equals("#,##0.00;[Red]#,##0.00"))
                  return result;
               return (positive ? result : "(" + result + ")");
            }

            // 3.04 rounds to 3.0 through l, "{0:G}" prints "3", and the appended dot gives "3.",
            // so whole numbers always keep a trailing dot.
            if (format.Equals("###.#"))
            {
               number = l(number, 1);
               result = string.Format("{0:G}", number);
               if (!(result.Contains(".")))
                  result += ".";
               return positive ? result : "-" + result;
            }
         }

         if (category.Equals("Currency"))
         {
            int[] style = new int[1];
            int[] digits = new int[1];
            // For example, "&quot;$&quot;#,##0.00_);\(&quot;$&quot;#,##0.00\)" gives style 1 and
            // digits 2, and -1234.5 is shown as "($1,234.50)" under a comma-grouping culture.
            if (j(format, style, digits))
            {
               number = l(number, digits[0]);
               result = string.Format("{0:N" + digits[0] + "}", number);
               if (style[0] == 1)
                  return positive ? "$" + result : "($" + result + ")";
               return positive ? "$" + result : "-$" + result;
            }

            // Both yen-suffix variants give the same text: number rounded to a whole value,
            // printed with "{0:N}" decimals, then " ¥" added, or "- ¥" for negatives.
            if (format.Equals("#,##0_-\\ &quot;\\&quot;;#,##0\\-\\ &quot;\\&quot;") || format.Equals("#,##0_-\\ &quot;\\&quot;;[Red]#,##0\\-\\ &quot;\\&quot;"))
            {
               number = l(number, 0);
               result = string.Format("{0:N}", number);
               if (format.Equals("#,##0_-\\ &quot;\\&quot;;#,##0\\-\\ &quot;\\&quot;"))
                  return positive ? result + " ¥" : result + "- ¥";
               return positive ? result + " ¥" : result + "- ¥";
            }

            // Currency formats not matched above are rounded to two decimals. If none of the
            // checks below matches either, control leaves the Currency block and the later format
            // checks still apply.
            number = l(number, 2);
            result = string.Format("{0:N}", number);
            if (format.Equals("&quot;$&quot;#,##0.00") || format.Equals("&quot;$&quot;#,##0.00;\\-&quot;$&quot;#,##0.00"))
               return positive ? "$" + result : "-$" + result;
            if (format.Equals("&quot;$&quot;#,##0.00;[Red]&quot;$&quot;#,##0.00"))
               return "$" + result;
            if (format.Equals("&quot;$&quot;#,##0.00_);\\(&quot;$&quot;#,##0.00\\)") || format.Equals("&quot;$&quot;#,##0.00_);[Red]\\(&quot;$&quot;#,##0.00\\)") || format.Equals("\\$#,##0.00_);[Red]\\(\\$#,##0.00\\)") || format.Equals("_(&quot;$&quot;* #,##0.00_);_(&quot;$&quot;* \\(#,##0.00\\);_(&quot;$&quot;* &quot;-&quot;??_);_(@_)"))
               return positive ? "$" + result : "($" + result + ")";
            if (format.Equals("#,##0.00_-\\ &quot;\\&quot;;#,##0.00\\-\\ &quot;\\&quot;") || format.Equals("&quot;¥&quot;#,##0.00"))
               return positive ? result + " ¥" : result + "- ¥";
            if (format.Equals("#,##0.00_-\\ &quot;\\&quot;;[Red]#,##0.00\\-\\ &quot;\\&quot;"))
               return result + " ¥";
         }

         // Checked for every category, not only Percentage. The fraction is rounded before it is
         // scaled, so 0.1234 becomes 0.12 and is then multiplied by 100 for display.
         if (format.Equals("0%"))
         {
            number = l(number, 2);
            result = string.Format("{0:G}%", (number * 100));
            return positive ? result : "-" + result;
         }

         if (category.Equals("Percentage"))
         {
            int[] digits = new int[1];
            // p returns the number of places plus two because rounding happens before the ×100.
            // For "0.0%", 0.12345 rounds to 0.123 and prints as 12.3%.
            if (p(format, digits))
            {
               number = l(number, digits[0]);
               result = string.Format("{0:G}%", (number * 100));
               return positive ? result : "-" + result;
            }
         }

         if (format.Equals("0.00E+00"))
         {
            result = number.ToString("0.00E+00");
            return positive ? result : "-" + result;
         }

         if (format.Equals("##0.0E+0"))
         {
            result = number.ToString("##0.0E+0");
            return positive ? result : "-" + result;
         }

         if (category.Equals("Special"))
         {
            String first = "";
            String last = "";
            String middle = "";
            // Every Special format works on the value rounded half up to a whole number.
            number = l(number, 0);
            if (format.Equals("00000"))
            {
               result = string.Format("{0:00000}", number);
               if (!(positive))
                  return "-" + result;
               return result;
            }

            // The value is padded to at least five digits and the last four are split off.
            // 123456789 gives "12345-6789". 6789 pads to "06789", its leading part "0" is padded
            // again to "00000", and the result is "00000-6789".
            if (format.Equals("00000\\-0000"))
            {
               double prefix;
               result = string.Format("{0:00000}", number);
               first = cuZ.m(result, 0, result.Length - 4);
               last = cuZ.m(result, result.Length - 4, result.Length);
               double.TryParse(first, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out prefix);
               first = string.Format("{0:00000}", prefix);
               if (!(positive))
                  return "-" + first + "-" + last;
               return first + "-" + last;
            }

            String[] parts;
            // 123456789 splits into last "6789" and middle "12345"; the middle is then cut two
            // from the end into "123" and "45", giving "123-45-6789".
            if (format.Equals("000\\-00\\-0000"))
            {
               double prefix;
               result = string.Format("{0:00000}", number);
               last = cuZ.m(result, result.Length - 4, result.Length);
               middle = cuZ.m(result, 0, result.Length - 4);
               double.TryParse(middle, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out prefix);
               middle = string.Format("{0:00000}", prefix);
               first = cuZ.m(middle, 0, middle.Length - 2);
               middle = cuZ.m(middle, middle.Length - 2, middle.Length);
               if (!(positive))
                  parts = new String[] { "-", first, "-", middle, "-", last };
               else
                  parts = new String[] { first, "-", middle, "-", last };
               return string.Concat(parts);
            }

            // 5551234 gives "555-1234", and 2125551234 gives "(212)555-1234". Values of four
            // digits or fewer come back as "-" followed by the digits, and negatives add a further
            // leading "-".
            if (format.Equals("[&lt;=9999999]###\\-####;\\(###\\)\\ ###\\-####"))
            {
               result = string.Format("{0:0}", number);
               if (result.Length > 4)
               {
                  last = cuZ.m(result, result.Length - 4, result.Length);
                  result = cuZ.m(result, 0, result.Length - 4);
                  if (result.Length > 3)
                  {
                     middle = cuZ.m(result, result.Length - 3, result.Length);
                     first = cuZ.m(result, 0, result.Length - 3);
                     if (!(positive))
                        parts = new String[] { "-", first, middle, "-", last };
                     else
                        parts = new String[] { "(", first, ")", middle, "-", last };
                     return string.Concat(parts);
                  }

                  if (!(positive))
                     return "-" + result + "-" + last;
                  return result + "-" + last;
               }

               if (!(positive))
                  return "--" + result;
               return "-" + result;
            }
         }

         if (category.Equals("Fraction"))
         {
            int[] denominator = new int[1];
            int[] numerator = new int[1];
            double fraction;
            // value already holds the magnitude from the sign handling above, so fraction is
            // non-negative and integerPart is its whole part.
            double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out fraction);
            int integerPart = (int)(fraction);
            if (!(positive))
               result += "-";
            // A zero whole part is left out, so 0.5 shows as "1/2" and not "0 1/2".
            if (integerPart > 0)
               result += integerPart;
            int limit = 0;
            bool exact = false;
            // For the "?" forms, limit is the largest denominator to try. For the fixed forms such
            // as "?/8", exact makes the denominator exactly limit.
            if (format.Equals("# ?/?"))
               limit = 9;
            else if (format.Equals("# ??/??"))
               limit = 99;
            else if (format.Equals("#\\ ???/???"))
               limit = 999;
            else if (format.Equals("#\\ ?/2"))
            {
               limit = 2;
               exact = true;
            }
            else if (format.Equals("#\\ ?/4"))
            {
               limit = 4;
               exact = true;
            }
            else if (format.Equals("#\\ ?/8"))
            {
               limit = 8;
               exact = true;
            }
            else if (format.Equals("#\\ ?/16"))
            {
               limit = 16;
               exact = true;
            }
            else if (format.Equals("#\\ ?/10"))
            {
               limit = 10;
               exact = true;
            }
            else if (format.Equals("#\\ ??/100"))
            {
               limit = 100;
               exact = true;
            }

            // For example, 2.75 with "# ?/?" has remainder 0.75, the search settles on 3/4, and
            // the result is "2 3/4".
            if (limit > 0)
            {
               if ((fraction - integerPart) == 0)
                  return result.Equals("") ? "0" : result;
               ApproximateFraction(fraction - integerPart, denominator, numerator, limit, exact);
               // A remainder that rounds to a zero numerator shows only the whole part, or "0"
               // when there is none.
               if (numerator[0] == 0)
                  return result.Equals("") ? "0" : result;
               return result + (integerPart > 0 ? " " : "") + numerator[0] + "/" + denominator[0];
            }
         }

         if (category.Equals("Date&Time"))
            return FormatDate(value, format, dateOption);
         return value;
      }

      /// <summary>
      /// Recognises "0.0…"-style formats with 1 to 30 decimal places and reports the places in
      /// digits[0]. style[0] is 0 for the plain form, 1 for the [Red] form, 2 for the parenthesised
      /// form and 3 for the red parenthesised form. The two-place forms are tested first; the loop
      /// would match them too, with the same result.
      /// </summary>
      public static bool Y(String format, int[] style, int[] digits)
      {
         if (format.Equals("0.00") || format.Equals("0.00;[Red]0.00") || format.Equals("0.00_);\\(0.00\\)") || format.Equals("0.00_);[Red]\\(0.00\\)"))
         {
            if (format.Equals("0.00"))
               style[0] = 0;
            else if (format.Equals("0.00;[Red]0.00"))
               style[0] = 1;
            else if (format.Equals("0.00_);\\(0.00\\)"))
               style[0] = 2;
            else
               style[0] = 3;
            digits[0] = 2;
            return true;
         }

         // The pattern gains one '0' each pass, so pass n tests a pattern with n decimal places.
         String pattern = "0.";
         int count = 1;
         while (count <= 30)
         {
            pattern += "0";
            if (format.Equals(pattern) || format.Equals(pattern + ";[Red]" + pattern) || format.Equals(pattern + "_);\\(" + pattern + "\\)") || format.Equals(pattern + "_);[Red]\\(" + pattern + "\\)"))
            {
               if (format.Equals(pattern))
                  style[0] = 0;
               else if (format.Equals(pattern + ";[Red]" + pattern))
                  style[0] = 1;
               else if (format.Equals(pattern + "_);\\(" + pattern + "\\)"))
                  style[0] = 2;
               else
                  style[0] = 3;
               digits[0] = count;
               return true;
            }

            ++count;
         }

         return false;
      }


      /// <summary>
      /// Recognises dollar formats with their XML-escaped quotes. The whole-dollar patterns give 0
      /// digits, and otherwise digits is the number of zeros after the point, up to 30. style[0] is
      /// 1 only for the parenthesised negative forms.
      /// </summary>
      public static bool j(String format, int[] style, int[] digits)
      {
         String pattern = "&quot;$&quot;#,##0";
         if (format.Equals(pattern) || format.Equals(pattern + ";[Red]" + pattern))
         {
            style[0] = 0;
            digits[0] = 0;
            return true;
         }

         if (format.Equals(pattern + "_);\\(" + pattern + "\\)") || format.Equals(pattern + "_);[Red]\\(" + pattern + "\\)"))
         {
            style[0] = 1;
            digits[0] = 0;
            return true;
         }

         pattern += ".";
         int count = 0;
         while (count < 30)
         {
            pattern += "0";
            if (format.Equals(pattern) || format.Equals(pattern + ";[Red]" + pattern))
            {
               style[0] = 0;
               digits[0] = count + 1;
               return true;
            }

            if (format.Equals(pattern + "_);\\(" + pattern + "\\)") || format.Equals(pattern + "_);[Red]\\(" + pattern + "\\)"))
            {
               style[0] = 1;
               digits[0] = count + 1;
               return true;
            }

            ++count;
         }

         return false;
      }

      /// <summary>
      /// Matches "0.0%" up to thirty decimal places. It returns the places plus two because n
      /// rounds the fraction before multiplying by 100; "0.00%" gives 4, so 0.123456 becomes 0.1235
      /// and then 12.35%.
      /// </summary>
      public static bool p(String format, int[] digits)
      {
         String pattern = "0.";
         int count = 1;
         while (count <= 30)
         {
            pattern += "0";
            if (format.Equals(pattern + "%"))
            {
               digits[0] = count + 2;
               return true;
            }

            ++count;
         }

         return false;
      }

      /// <summary>
      /// Parses text as a serial number, turns it into a DateTime through WJO.m with dateOption,
      /// and builds the output for one of a fixed set of date/time format codes. Text that is not a
      /// number, a failed conversion, or a format not in the list all return text unchanged.
      /// </summary>
      private static String FormatDate(String text, String format, bool dateOption)
      {
         int day = 0;
         int month = 0;
         int year = 0;
         int hour12 = 0;
         int hour = 0;
         int minute = 0;
         int second = 0;
         int weekDay = 0;
         String amPm = "";
         double[] serial = new double[1];
         if (O(text, serial) == false)
            return text;
         System.DateTime[] date = new System.DateTime[1] { default(System.DateTime) };
         if (WJO.m((object)serial[0], date, dateOption, false) == false)
            return text;
         day = date[0].Day;
         month = date[0].Month;
         year = date[0].Year;
         hour = date[0].Hour;
         minute = date[0].Minute;
         second = date[0].Second;
         // DayOfWeek counts from Sunday = 0, so adding one gives 1 to 7, and the lookup into duy
         // takes the one back off.
         weekDay = (int)date[0].DayOfWeek + 1;
         // "tt" uses the current culture's AM/PM designator, which is empty in cultures that have
         // none.
         amPm = date[0].ToString("tt");
         // The '%' makes "h" a one-letter custom format (the 12-hour clock, where midnight is 12)
         // instead of a standard format specifier; "h" on its own is not a standard DateTime
         // format and would throw.
         hour12 = int.Parse(date[0].ToString("%h"));
         if (format.Equals("m/d/yyyy") || format.Equals("m/d/yyyy;@"))
            return month + "/" + day + "/" + year;
         if (format.Equals("m/d;@"))
            return month + "/" + day;
         String shortYear;
         String monthName;
         String dayText;
         String minuteText;
         String secondText;
         if (format.Equals("m/d/yy;@"))
         {
            shortYear = String.Concat(year);
            // Keeps the last two characters of the four-digit year.
            shortYear = cuZ.m(shortYear, shortYear.Length - 2, shortYear.Length);
            return month + "/" + day + "/" + shortYear;
         }

         // Produces the day name, a comma with no space, the month name, a two-digit day, a comma
         // and the year, with a single space only between month and day.
         if (format.Equals("[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy"))
         {
            String dayName = duy[weekDay - 1];
            monthName = dux[month - 1];
            dayText = String.Concat(day);
            if (dayText.Length < 2)
               dayText = "0" + dayText;
            return dayName + "," + monthName + " " + dayText + "," + year;
         }

         if (format.Equals("mm/dd/yy;@"))
         {
            shortYear = String.Concat(year);
            shortYear = cuZ.m(shortYear, shortYear.Length - 2, shortYear.Length);
            String monthText = String.Concat(month);
            dayText = String.Concat(day);
            if (monthText.Length < 2)
               monthText = "0" + monthText;
            if (dayText.Length < 2)
               dayText = "0" + dayText;
            return monthText + "/" + dayText + "/" + shortYear;
         }

         if (format.Equals("[$-409]d\\-mmm;@") || format.Equals("d-mmm") || format.Equals("[$-40C]d\\-mmm;@"))
         {
            monthName = W[month - 1];
            return day + "-" + monthName;
         }

         if (format.Equals("[$-409]d\\-mmm\\-yy;@") || format.Equals("d-mmm-yy"))
         {
            monthName = W[month - 1];
            shortYear = String.Concat(year);
            shortYear = cuZ.m(shortYear, shortYear.Length - 2, shortYear.Length);
            return day + "-" + monthName + "-" + shortYear;
         }

         if (format.Equals("[$-409]dd\\-mmm\\-yy;@"))
         {
            monthName = W[month - 1];
            shortYear = String.Concat(year);
            shortYear = cuZ.m(shortYear, shortYear.Length - 2, shortYear.Length);
            dayText = String.Concat(day);
            if (dayText.Length < 2)
               dayText = "0" + dayText;
            return dayText + "-" + monthName + "-" + shortYear;
         }

         if (format.Equals("[$-409]mmm\\-yy;@") || format.Equals("mmm-yy"))
         {
            monthName = W[month - 1];
            shortYear = String.Concat(year);
            shortYear = cuZ.m(shortYear, shortYear.Length - 2, shortYear.Length);
            return monthName + "-" + shortYear;
         }

         if (format.Equals("[$-409]mmmm\\-yy;@"))
         {
            monthName = dux[month - 1];
            shortYear = String.Concat(year);
            shortYear = cuZ.m(shortYear, shortYear.Length - 2, shortYear.Length);
            return monthName + "-" + shortYear;
         }

         if (format.Equals("[$-409]mmmm\\ d\\,\\ yyyy;@"))
         {
            monthName = dux[month - 1];
            return monthName + " " + day + ", " + year;
         }

         // The mmmmm forms show only the first letter of the month abbreviation, so the months
         // that start with J, M or A share a letter.
         if (format.Equals("[$-409]mmmmm;@"))
         {
            monthName = W[month - 1].Substring(0, 1);
            return monthName;
         }

         if (format.Equals("[$-409]mmmmm\\-yy;@"))
         {
            monthName = W[month - 1].Substring(0, 1);
            shortYear = String.Concat(year);
            shortYear = cuZ.m(shortYear, shortYear.Length - 2, shortYear.Length);
            return monthName + "-" + shortYear;
         }

         if (format.Equals("[$-409]d\\-mmm\\-yyyy;@"))
         {
            monthName = W[month - 1];
            return day + "-" + monthName + "-" + year;
         }

         if (format.Equals("[$-409]m/d/yy\\ h:mm\\ AM/PM;@"))
         {
            shortYear = String.Concat(year);
            shortYear = cuZ.m(shortYear, shortYear.Length - 2, shortYear.Length);
            minuteText = String.Concat(minute);
            if (minuteText.Length < 2)
               minuteText = "0" + minuteText;
            return month + "/" + day + "/" + shortYear + " " + hour12 + ":" + minuteText + " " + amPm;
         }

         if (format.Equals("m/d/yy\\ h:mm;@"))
         {
            shortYear = String.Concat(year);
            shortYear = cuZ.m(shortYear, shortYear.Length - 2, shortYear.Length);
            minuteText = String.Concat(minute);
            if (minuteText.Length < 2)
               minuteText = "0" + minuteText;
            return month + "/" + day + "/" + shortYear + " " + hour + ":" + minuteText;
         }

         if (format.Equals("m/d/yyyy h:mm"))
         {
            minuteText = String.Concat(minute);
            if (minuteText.Length < 2)
               minuteText = "0" + minuteText;
            return month + "/" + day + "/" + year + " " + hour + ":" + minuteText;
         }

         if (format.Equals("[$-409]h:mm\\ AM/PM;@") || format.Equals("h:mm AM/PM"))
         {
            minuteText = String.Concat(minute);
            if (minuteText.Length < 2)
               minuteText = "0" + minuteText;
            return hour12 + ":" + minuteText + " " + amPm;
         }

         if (format.Equals("h:mm:ss;@") || format.Equals("h:mm:ss"))
         {
            minuteText = String.Concat(minute);
            if (minuteText.Length < 2)
               minuteText = "0" + minuteText;
            secondText = String.Concat(second);
            if (secondText.Length < 2)
               secondText = "0" + secondText;
            return hour + ":" + minuteText + ":" + secondText;
         }

         if (format.Equals("h:mm") || format.Equals("h:mm;@"))
         {
            minuteText = String.Concat(minute);
            if (minuteText.Length < 2)
               minuteText = "0" + minuteText;
            return hour + ":" + minuteText;
         }

         if (format.Equals("[$-409]h:mm:ss\\ AM/PM;@") || format.Equals("h:mm:ss AM/PM") || format.Equals("[$-F400]h:mm:ss\\ AM/PM"))
         {
            minuteText = String.Concat(minute);
            if (minuteText.Length < 2)
               minuteText = "0" + minuteText;
            secondText = String.Concat(second);
            if (secondText.Length < 2)
               secondText = "0" + secondText;
            return hour12 + ":" + minuteText + ":" + secondText + " " + amPm;
         }

         // The tenths are always written as a literal ".0" because only whole seconds are read
         // from the DateTime.
         if (format.Equals("mm:ss.0;@"))
         {
            minuteText = String.Concat(minute);
            if (minuteText.Length < 2)
               minuteText = "0" + minuteText;
            secondText = String.Concat(second);
            if (secondText.Length < 2)
               secondText = "0" + secondText;
            return minuteText + ":" + secondText + ".0";
         }

         if (format.Equals("[h]:mm:ss;@") || format.Equals("[h]:mm:ss"))
         {
            minuteText = String.Concat(minute);
            if (minuteText.Length < 2)
               minuteText = "0" + minuteText;
            secondText = String.Concat(second);
            if (secondText.Length < 2)
               secondText = "0" + secondText;
            // The cast binds before the multiply, so this adds 24 hours for each whole day in the
            // serial to the clock hour; a serial of 1.5 adds 24 hours to whatever hour its half
            // day gives.
            int totalHours = hour + (int)serial[0] * 24;
            return totalHours + ":" + minuteText + ":" + secondText;
         }

         return text;
      }

      /// <summary>
      /// Finds the numerator/denominator pair closest to value, where value is a remainder between
      /// 0 and 1. The error starts at 1, and a numerator of 0 is always tried at a distance below
      /// 1, so the outputs are always set. With exact only the denominator limit is searched;
      /// otherwise each denominator from 2 to limit is tried in turn.
      /// </summary>
      private static void ApproximateFraction(double value, int[] denominator, int[] numerator, int limit, bool exact)
      {
         double[] error = new double[1] { 1 };
         if (exact)
         {
            SearchNumerator(value, error, limit, 0, limit - 1, denominator, numerator);
            return;
         }

         int candidate = 2;
         while (candidate <= limit)
         {
            SearchNumerator(value, error, candidate, 0, candidate - 1, denominator, numerator);
            // Stops at the first denominator that hits value exactly. Since only a strictly
            // smaller error replaces the best so far, ties keep the smaller denominator.
            if (error[0] == 0)
               break;
            ++candidate;
         }
      }

      /// <summary>
      /// Searches the numerators between low and high for one divisor, sharing error, numerator and
      /// denominator with every call so that the best match across all divisors survives. It tests
      /// both ends and the midpoint, then narrows to the half on the side of value, so the
      /// recursion depth grows with log2 of the range. Numerators go only up to divisor - 1 because
      /// ApproximateFraction passes that as high.
      /// </summary>
      private static void SearchNumerator(double value, double[] error, int divisor, int low, int high, int[] denominator, int[] numerator)
      {
         double difference = Math.Abs(((double)(low) / (double)(divisor)) - value);
         int middle;
         if (difference < error[0])
         {
            error[0] = difference;
            numerator[0] = low;
            denominator[0] = divisor;
         }

         difference = Math.Abs(((double)(high) / (double)(divisor)) - value);
         if (difference < error[0])
         {
            error[0] = difference;
            numerator[0] = high;
            denominator[0] = divisor;
         }

         // Ranges of one or two numerators have had all their members tested by now.
         if ((low == high) || (low + 1 == high))
            return;
         middle = (low + high) / 2;
         difference = Math.Abs(((double)(middle) / (double)(divisor)) - value);
         if (difference < error[0])
         {
            error[0] = difference;
            denominator[0] = divisor;
            numerator[0] = middle;
         }

         // The signed difference picks the half: a midpoint above value becomes the new high, one
         // below becomes the new low, and an exact hit records zero error and stops.
         difference = ((double)(middle) / (double)(divisor)) - value;
         if (difference > 0)
            high = middle;
         if (difference == 0)
         {
            numerator[0] = middle;
            denominator[0] = divisor;
            error[0] = difference;
         }
         else
         {
            if (difference < 0)
               low = middle;
            SearchNumerator(value, error, divisor, low, high, denominator, numerator);
         }
      }

      /// <summary>
      /// Returns true only when text parses as a double under the invariant culture with
      /// NumberStyles.Any, which also accepts grouping commas, surrounding whitespace and exponent
      /// forms.
      /// </summary>
      public static bool PJ(String text)
      {
         double[] number;
         bool parsed;
         double[] buffer = new double[1];
         number = buffer;
         parsed = O(text, number);
         return parsed;
      }

      /// <summary>
      /// Uses DateTime.TryParse with the current culture. result[0] is written even when parsing
      /// fails, from DateTime.MinValue, so callers must go by the return value.
      /// </summary>
      public static bool h(String text, double[] result, bool flag)
      {
         System.DateTime date;
         bool parsed = System.DateTime.TryParse(text, out date);
         result[0] = WJG.q(date, flag);
         bool success = parsed;
         return success;
      }

      /// <summary>
      /// On failure TryParse leaves 0 in result[0], so the return value is the only sign of
      /// success.
      /// </summary>
      public static bool O(String text, double[] result)
      {
         bool parsed = double.TryParse(text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result[0]);
         return parsed;
      }

      /// <summary>
      /// Gives the widest digit of the font in pixels. Each digit is measured once as "dd" and once
      /// as "d", and the difference cancels the fixed padding that TextRenderer adds around any
      /// string. The size goes to the Font constructor as points, and the font is disposed in every
      /// case.
      /// </summary>
      public static int E(String fontName, int size, int unused)
      {
         int maxWidth = 0;
         System.Drawing.Font font = new System.Drawing.Font(fontName, size, System.Drawing.FontStyle.Regular);
         try
         {
            int digit = 0;
            while (digit < 10)
            {
               System.Drawing.Size difference = System.Windows.Forms.TextRenderer.MeasureText(digit.ToString() + digit.ToString(), font) - System.Windows.Forms.TextRenderer.MeasureText(digit.ToString(), font);
               int width = difference.Width;
               if (width.CompareTo(maxWidth) > 0)
                  maxWidth = difference.Width;
               ++digit;
            }

            int result = maxWidth;
            return result;
         }
         finally
         {
            if (font != null)
               font.Dispose();
         }
      }

      /// <summary>
      /// Width in pixels of text as TextRenderer measures it, including TextRenderer's own padding,
      /// unlike the digit difference in E.
      /// </summary>
      public static int T(String fontName, int size, int unused, String text)
      {
         System.Drawing.Font font = new System.Drawing.Font(fontName, size, System.Drawing.FontStyle.Regular);
         try
         {
            System.Drawing.Size measured = System.Windows.Forms.TextRenderer.MeasureText(text, font);
            return measured.Width;
         }
         finally
         {
            if (font != null)
               font.Dispose();
         }
      }

      /// <summary>
      /// Height in pixels of text as measured by TextRenderer, with the same font setup and
      /// disposal as T.
      /// </summary>
      public static int q(String fontName, int size, int unused, String text)
      {
         System.Drawing.Font font = new System.Drawing.Font(fontName, size, System.Drawing.FontStyle.Regular);
         try
         {
            System.Drawing.Size measured = System.Windows.Forms.TextRenderer.MeasureText(text, font);
            return measured.Height;
         }
         finally
         {
            if (font != null)
               font.Dispose();
         }
      }

      /// <summary>
      /// Rounds half up by adding 0.5 and truncating, which works for non-negative values only.
      /// Callers in n() strip the sign first. For example, (2.345, 2) gives 234.5 + 0.5 = 235,
      /// which becomes 2.35. The scaled value is truncated as a double, so it need not fit in an int.
      /// </summary>
      public static double l(double value, int decimals)
      {
         // Halves that are not exact in binary can round down. 1.005 * 100 evaluates just under
         // 100.5, so l(1.005, 2) gives 1.0.
         double scaled = value * Math.Pow(10, decimals) + 0.5;
         double truncated = Math.Truncate(scaled);
         double result = truncated / Math.Pow(10, decimals);
         return result;
      }

      /// <summary>
      /// Turns a serial day count into a DateTime. Whole days are counted from the fixed epoch at
      /// daysToEpoch days after the start of DateTime's range, and the fractional part is the time
      /// of day, rounded to the nearest millisecond.
      /// </summary>
      public static System.DateTime Po(double serial)
      {
         int millisecondsPerDay = 86400000;
         long ticksPerMillisecond = 10000;
         long ticksPerDay = 864000000000L;
         int daysToEpoch = 693593;
         long epochTicks = (daysToEpoch * ticksPerDay);
         long milliseconds = (long)(serial * (millisecondsPerDay) + (serial >= 0 ? 0.5 : -0.5));
         // For negative serials the fraction is mirrored so that the time still runs forward
         // inside the day. -1.25 gives -108000000 ms, the fraction is -21600000, and subtracting
         // twice that gives -64800000, which is one day back at a quarter of the way through that
         // day.
         if (milliseconds < 0)
            milliseconds -= (milliseconds % millisecondsPerDay) * 2;
         milliseconds += (epochTicks) / (ticksPerMillisecond);
         milliseconds *= ticksPerMillisecond;
         // The DateTime constructor throws ArgumentOutOfRangeException when the tick count falls
         // outside its supported range.
         System.DateTime result = new System.DateTime(milliseconds);
         return result;
      }

      /// <summary>
      /// Escapes the five predefined XML entities character by character, so a&lt;b &amp; "c"
      /// becomes a&amp;lt;b &amp;amp; &amp;quot;c&amp;quot;; every other character is copied as it
      /// is.
      /// </summary>
      public static String PD(String text)
      {
         ckS builder = new ckS();
         int index = 0;
         while (index < (text).Length)
         {
            char ch = text[index];
            switch (ch)
            {
               case '<':
                  builder.Mg("&lt;");
                  break;
               case '>':
                  builder.Mg("&gt;");
                  break;
               case '&':
                  builder.Mg("&amp;");
                  break;
               case '\"':
                  builder.Mg("&quot;");
                  break;
               case '\'':
                  builder.Mg("&apos;");
                  break;
               default:
                  builder.Mg(ch);
                  break;
            }

            ++index;
         }

         String result = builder.ToString();
         return result;
      }

      /// <summary>
      /// Reverses PD for the names lt, gt, apos, quot and amp, as tested by pO.QN. An '&amp;'
      /// starts collecting a name and ';' ends it. An unrecognised name such as "&amp;nbsp;" or
      /// "&amp;#65;" is dropped together with its '&amp;'.
      /// </summary>
      public static String Ph(String text)
      {
         ckS output = new ckS();
         ckS entity = new ckS();
         bool inEntity = false;
         int index = 0;
         while (index < text.Length)
         {
            char ch = text[index];
            // Read before the current character is added, so at a ';' name holds exactly the
            // characters between '&' and ';'.
            String name = entity.ToString();
            if (inEntity)
            {
               if (ch == ';')
               {
                  if (pO.QN(name, "lt"))
                     output.Mg('<');
                  else if (pO.QN(name, "gt"))
                     output.Mg('>');
                  else if (pO.QN(name, "apos"))
                     output.Mg('\'');
                  else if (pO.QN(name, "quot"))
                     output.Mg('\"');
                  else if (pO.QN(name, "amp"))
                     output.Mg('&');
                  inEntity = false;
                  entity.U(0);
               }
               else
               {
                  entity.Mg(ch);
               }
            }
            else if (ch == '&')
            {
               inEntity = true;
            }
            else
            {
               output.Mg(ch);
            }

            ++index;
         }

         // A name still open at the end of the text is appended without its '&', so "a&b" gives
         // "ab".
         if (entity.Y() > 0)
            output.Mg(entity);
         String result = output.ToString();
         return result;
      }

      /// <summary>
      /// Returns fallback whenever int.Parse throws, which covers null, non-numeric text and values
      /// outside the int range. Parsing uses the current culture.
      /// </summary>
      public static int b(String text, int fallback)
      {
         try
         {
            return int.Parse(text);
         }
         catch (System.Exception)
         {
         }

         return fallback;
      }

      /// <summary>
      /// Packs high into the upper 32 bits, as G packs the row. low is sign-extended before the OR,
      /// so the result matches G's packing only for a non-negative low; a negative low fills the
      /// upper half with ones.
      /// </summary>
      public static long n(int high, int low)
      {
         long combined = ((long)(high)) << 32 | low;
         return combined;
      }

      /// <summary>
      /// Sorts a number format code into "date", "n" or "s" by looking at the first character, or
      /// the whole text, of the tokens that WWG yields with R equal to 3. Scanning stops at a null
      /// token or one with R equal to 4. A date marker anywhere wins over numeric markers. If the
      /// tokenizer or the indexing throws, scanning stops, but flags already set still count.
      /// </summary>
      public static String PK(String format)
      {
         bool numeric = false;
         bool date = false;
         format = pO.YT(format);
         WWG tokenizer;
         FormatToken token;
         try
         {
            tokenizer = new WWG(format);
            while (!((token = tokenizer.R()) == null || token.R == 4))
            {
               if (token.R != 3)
                  continue;
               char first = token.k[0];
               // A token whose first character is a digit or one of # 0 ? % , . E e counts as
               // numeric, as does a whole token equal to an exponent marker. A first letter among
               // y m d h s in either case, or an exact AM/PM token, counts as date.
               if ("#0?%,.Ee".IndexOf(first) >= 0 || System.Char.IsDigit(first) || ContainsToken(token.k, exponentTokens))
                  numeric = true;
               else if ("ymdhsYMDHS".IndexOf(first) >= 0 || ContainsToken(token.k, amPmTokens))
                  date = true;
            }
         }
         catch (System.Exception)
         {
         }

         if (date)
            return "date";
         if (numeric)
            return "n";
         return "s";
      }

      /// <summary>
      /// Returns true when WSG.C puts the text in Date&amp;Time. For the Unknown category the
      /// answer comes from a DateTime.TryParse attempt through h; every other category gives false,
      /// as does text that pO.YF accepts.
      /// </summary>
      public static bool PW(String text)
      {
         if (pO.YF(text) == true)
            return false;
         String kind = WSG.C(text);
         if (kind.Equals("Date&Time"))
            return true;
         if (kind.Equals("Unknown"))
         {
            double[] serial = new double[1];
            bool parsed = h(text, serial, false);
            return parsed;
         }

         return false;
      }

      /// <summary>
      /// Wraps text in single quotes and doubles every single quote inside, so it's becomes
      /// 'it''s'. Empty text gives two quotes, and null is returned as null.
      /// </summary>
      public static String PF(String text)
      {
         ckS builder;
         char[] chars;
         int index;
         char ch;
         String result;
         if (text == null)
         {
            result = text;
            return result;
         }

         builder = new ckS();
         chars = text.ToCharArray();
         builder.Mg('\'');
         index = 0;
         while (index < chars.Length)
         {
            ch = chars[index];
            if (ch == '\'')
               builder.Mg('\'');
            builder.Mg(ch);
            ++index;
         }

         builder.Mg('\'');
         result = builder.ToString();
         return result;
      }

      /// <summary>
      /// Exact, case-sensitive match of the whole token against each entry, so "am/pm" matches only
      /// its own entry and not "AM/PM".
      /// </summary>
      private static bool ContainsToken(String token, String[] tokens)
      {
         int index = 0;
         while (index < tokens.Length)
         {
            String candidate = tokens[index];
            if (candidate.Equals(token))
               return true;
            ++index;
         }

         return false;
      }
   }
}
