/*
 * Implements TRIM. GetInfo describes the one-argument signature. Evaluate requires exactly one
 * argument and returns whatever a shared TrimFormatter produces for it.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {

/// TRIM( character_expression )
/// character_expression - The character expression.
internal class TrimFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='TRIM(character_expression)' desc='Returns the character expression with leading and trailing blanks removed.'><ns prefix=SqlString         " +
                      "name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading and trailing blanks removed.'/></rsb:info>";
        return info;
    }

    /// <summary>
    /// Which characters are removed from each end, and how null is treated, are decided by
    /// TrimFormatter.
    /// </summary>
    public override String Evaluate(String[] args) {
      if (args.Length != 1) {
        throw FunctionErrors.Create(StringHelper2.GetName(this), "You must set one parameter.");
      }

      // Return the result.
      return vtrim.Format(args[0]);
    }
    /// <summary>
    /// Static, so a single formatter is shared by all instances and calls.
    /// </summary>
    private static TrimFormatter vtrim = new TrimFormatter();
}
}
