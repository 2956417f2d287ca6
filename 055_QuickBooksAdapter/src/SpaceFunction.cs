/*
 * Implements SPACE: the single argument is read as a repeat count and a string of that many space
 * characters is returned.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {
internal class SpaceFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='SPACE(repeatcount)' desc='Returns the string that consists of repeated spaces.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string " + "/><input name='repeatcount' desc='The number of spaces.' required='true' /><output desc='The string of spaces.'/></rsb:info>";
        return info;
    }
    public override String Evaluate(String[] args) {
        if (args.Length != 1)  {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "You must set one parameter.");
        }

        // A null argument gives an empty string before any parsing.
        if (args[0] == null) {
          return "";
        }

        // Get the string's count.
        int count = 0;
        // A count that fails to parse is swallowed and stays 0, so "abc" gives "". Negative counts
        // also skip the loop and give "".
        try {
          count = Int32.Parse(args[0]);
        } catch (Exception thrown) {}
      
        // Repeats the chars.
        String res = "";
        // For example "3" gives three spaces.
        while (count > 0) {
          res += ' ';
          count--;
        }

        // Return the result.
        return res;
    }
}
}
