/*
 * Implements RTRIM for the adapter's function set. GetInfo supplies a fixed descriptor of the
 * signature. Evaluate checks for exactly one argument, hands it to a shared RtrimFormatter and
 * returns the result unchanged.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {

internal class RtrimFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='RTRIM(character_expression)' desc='Returns the character expression after it removes trailing blanks.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string " + "/><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with no trailing blanks.'/></rsb:info>";
        return info;
    }
    /// <summary>
    /// Null handling, and which characters count as trailing blanks, are decided by RtrimFormatter.
    /// </summary>
    public override String Evaluate(String[] args) {
        if (args.Length != 1)  {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "You must set one parameter.");
        }

        // Return the result.
        String ret;
        ret = vtrim.Format(args[0]);
        return ret;
    }
    /// <summary>
    /// Static, so one formatter instance is shared by every instance and call.
    /// </summary>
    private static RtrimFormatter vtrim = new RtrimFormatter();
}
}
