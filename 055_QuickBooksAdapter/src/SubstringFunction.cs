/*
 * Implements SUBSTRING with a 1-based start. The start is clamped into the string and the length
 * is validated. The slice is then cut with String.Substring after its end is limited to the string
 * length.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {

internal class SubstringFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='SUBSTRING(expression,integer_start,integer_length)' desc='Returns the part of the string with the specified length; starts at the specified index.'" +
                      "><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='expression' desc='The character string.' req='true' /><input name='start' desc='The positive integer that specifies the start index of characters to return.' req='true'/><input name='length' desc='The positive integer that specifies how many characters will be returned.'" +
                      " req='true'/><output desc='The part of the string.'/></rsb:info>";
        return info;
    }
    public override String Evaluate(String[] args) {
        if (args == null || args.Length != 3) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "You must set three parameters.");
        }

        // Return null.
        if (args[0] == null) {
          return null;
        }

        // Get the parameters.
        String cexp = args[0];

        // Get the start position.
        int start = -1;
        try {
          // Converts the 1-based start to 0-based. If it does not parse it stays -1, and both that
          // and any start below 1 are clamped to 0, so reading begins at the first character.
          start = Int32.Parse(args[1]) - 1;
        } catch (Exception thrown) {}
        if (start < 0) {
          start = 0;
        }
        // The start is checked before the length is parsed, so a start past the end returns ""
        // even when the length is invalid.
        if (start >= cexp.Length) {
          return "";
        }

        // Get the length.
        int length = -1;
        try {
          length = Int32.Parse(args[2]);
        } catch (Exception thrown) {}
        // Past this check the length is non-negative and the end index is capped at the string
        // length. So "abcdef",2,3 gives "bcd" and "abc",2,10 gives "bc".
        if (length < 0) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "You must specify a positive number for the length.");
        }

        // Get the substring.
        return cexp.Substring(start, Math.Min(cexp.Length, start + length) - start);
    }
}
}
