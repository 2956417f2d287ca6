/*
 * Holds the numeric parsing, formatting and ordering shared by the formatters. Strings become
 * NumericValue with a caller-supplied default, a NumericValue becomes a string, and NumericValue
 * arrays are reordered in place.
 */
using System;
namespace DataProvider {
using System.Globalization;
internal sealed class DecimalHelper {
      public static NumericValue ParseDecimal(string strTv, NumericValue defaultValue) {
        NumericValue decodeBigDec = defaultValue;
         // A value that StringUtil.vO accepts returns the default untouched, so each caller
         // decides what a blank value means.
         if( StringUtil.vO(strTv)) {
           return decodeBigDec; }
        try {
          decodeBigDec = new NumericValue(strTv);
        } catch(Exception) {
          try {
            // When the NumericValue constructor rejects the text, double.Parse with
            // NumberStyles.Any and the current culture gets a second try. The double is then
            // rewritten with en-US number formatting and constructed again. If both attempts fail,
            // a ParseException is thrown.
            double parsed = double.Parse(strTv, NumberStyles.Any);
            decodeBigDec = new NumericValue(parsed.ToString(new CultureInfo("en-US", false).NumberFormat));
          } catch(Exception) {
            throw new ParseException(("Error parsing BigDecimal value [" + strTv + "]."));
          }
        }
        return decodeBigDec;
      }
  public static string FormatDecimal(NumericValue bigDec) {
         // A null value formats as an empty string instead of throwing.
         string ret = ((null == bigDec) ? "" : bigDec.Y().o());
        return ret;
      }

    internal static NumericValue[] SortDescending(NumericValue[] array) {
      NumericValue[] returnArray = SortArray(array, true);
      return returnArray;
    }

    internal static NumericValue[] SortArray(NumericValue[] single, bool descending) {
      if(((single == null) || (single.Length < 1))) {
        return new NumericValue[0];
      } else {
        // Exchange sort: each pair i < j is swapped when single[i].v(single[j]) is positive for
        // descending, or negative otherwise. It takes O(n²) comparisons and reorders the caller's
        // own array, which is also the array returned. Null or empty input gets a new empty array.
        for( int i = 0; (i < (single.Length - 1)); i++) {
          for( int j = (i + 1); (j < single.Length); j++) {
            if((descending)) {
              if((single[i].v(single[j]) > 0)) {
                NumericValue swap = single[i];
                single[i] = single[j];
                single[j] = swap;
              }
            } else {
              if((single[i].v(single[j]) < 0)) {
                NumericValue swap = single[i];
                single[i] = single[j];
                single[j] = swap;
              }
            }
          }
        }
        return single;
      }
    }
}
}
