/*
 * Implements YEAR: exactly one argument, the date text, is required and is passed to a shared
 * YearFormatter, whose output is returned as the year.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {

internal class YearFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'><ns prefix=SqlDate         name=" + "http://www.formatters.example/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that specifies the year of the specified date.' xs:type='int'/></rsb:info>";
        return info;
    }
    public override String Evaluate(String[] args) {
        if (args.Length != 1) {
          throw FunctionErrors.Create("YEAR", "You must set one parameter.");
        }

        // Return the result.
        String retval;
        // Date parsing, null handling and the year's text format are all left to YearFormatter.
        retval = vdatepart.Format(args[0]);

        return retval;
    }
    /// <summary>
    /// Static, so one formatter instance is shared.
    /// </summary>
    private static YearFormatter vdatepart = new YearFormatter();
}
}
