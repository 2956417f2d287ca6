using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {

internal class StrFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='STR ( float_expression [ , integer_length [ , integer_decimal ] ] )' desc='Returns the character data converted from the numeric data. For example, STR(123" +
                      ".45, 6, 1) returns 123.5.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression.' req='true' /><input name='length' desc='The optional total length to return. This includes decimal point, sign, digits, and spaces. The default is 10.'/><input name='decimal' " +
                      "desc='The optional number of places to the right of the decimal point. The decimal must be less than or equal to 16.'/><output desc='The string.'/></rsb:info>";
        return info;
    }
    /// <summary>
    /// Emits the sign, the integer digits and up to decimalPlaces fraction digits within length
    /// characters. No leading spaces are added, so the text can be shorter than length.
    /// </summary>
    public override String Evaluate(String[] args) {
        if (args.Length < 1) {
          throw FunctionErrors.Create("STR", "You must set one parameter.");
        }
        if (args.Length > 3) {
          throw FunctionErrors.Create("STR", "You can set at most three parameters.");
        }

        // Get the double.
        double dres = 0.0;
        try {
          dres = Double.Parse(args[0]);
        } catch (Exception thrown) {
          throw FunctionErrors.Create("STR", "You must provide a number to convert.");
        }

        // Get the total length including spaces, signs, decimals, and digits.
        int length = 10;
        if (args.Length > 1) {
          // Starting at -1 makes an unparsable length fail the check below as well as a negative
          // one.
          length = -1;
          try {
            length = Int32.Parse(args[1]);
          } catch (Exception thrown) {}
          if (length < 0) {
            throw FunctionErrors.Create("STR", "You must specify a positive number for the length.");
          }
        }

        // Return null if length is 0.
        if (length == 0) {
          return null;
        }

        // Get the decimal places.
        int decimalPlaces = -1;
        if (args.Length > 2) {
          try {
            decimalPlaces = Int32.Parse(args[2]);
          } catch (Exception thrown) {}
            // An unparsable decimal count stays -1 and throws. Counts over 16 are clamped to 16,
            // and with fewer than three arguments no fraction is written.
            if (decimalPlaces < 0) {
            throw FunctionErrors.Create("STR", "You must provide a positive number for the decimal parameter.");
          }
          if (decimalPlaces > 16) {
              decimalPlaces = 16;
          }
        }

        // Get the sign.
        String sign = "";
        // The minus sign takes one position from length before the digits are counted.
        if (dres < 0) {
            sign = "-";
            dres = Math.Abs(dres);
            length--;
        }

        // Get the digits. A fraction that rounds up to 1 at the shown decimal places (the requested
        // count, or fewer when the length leaves less room) carries into the integer part. Only the
        // fraction is rounded: Math.Round on the whole number misrounds values such as 123.45 at
        // one place.
        int shownPlaces = Math.Min(decimalPlaces, length - ("" + (long)Math.Floor(dres)).Length - 1);
        if (shownPlaces > 0 && Math.Round(dres % 1, Math.Min(shownPlaces, 15)) >= 1.0) {
          dres = Math.Floor(dres) + 1.0;
        }
        long digit = (long)Math.Floor(dres);
        String digits = "";
        // If the integer digits do not fit, the result is length asterisks with no sign, so
        // STR(12345, 3) gives "***".
        if (("" + digit).Length <= length) {
          length -= ("" + digit).Length;
          digits = "" + digit;
        } else {
        	while (length-- > 0) {
            	digits += "*";
            }
          return digits;
        }

        // Return if no decimal places are requested.
        if (decimalPlaces <= 0) {
          return sign + digits;
        }

        // Return if there is no room for decimals.
        if (length <= 1) {
          return sign + digits;
        }

        // Add the decimal point.
        length--;
        digits += ".";

        // Get the decimals.
        double dec = dres % 1;
        dec = System.Math.Round(dec, Math.Min(length, decimalPlaces));

        // Get the number of decimal places.
        int numberOfDecimalPlaces = Math.Min(length, decimalPlaces);

        // Return the result.
        return sign + digits + ((Int64)Math.Round(((dec + 1.0)) * (Math.Pow(10, numberOfDecimalPlaces)))).ToString().Substring(1, numberOfDecimalPlaces);
    }
}
}
