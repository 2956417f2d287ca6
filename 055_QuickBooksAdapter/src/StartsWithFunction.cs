/*
 * Implements STARTSWITH. GetInfo describes the two-argument signature. Evaluate requires exactly
 * two arguments and asks a shared StartsWithFormatter whether the first starts with the second,
 * supplying "1" and "0" as the texts for true and false.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {
/// <summary>
/// Returns 1 if character_expression begins with character_prefix, 0 otherwise.
/// STARTSWITH(character_expression, character_prefix)
/// character_expression - The character expression.
/// character_prefix - The prefix to the character_expression.
/// </summary>
internal class StartsWithFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='STARTSWITH(character_expression, character_prefix)' desc='Returns 1 if character_expression starts with character_prefix; " + "otherwise, 0.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string " + "/><input name='character_expression' desc='The character expression.' req='true'/><input name='character_prefix' desc='The character prefix to search for.' req='true'/><output desc='Returns 1 if " + "character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/></rsb:info>";
        return info;
    }
    public override String Evaluate(String[] args) {
        if (args.Length != 2) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "Two parameters are required.");
        }

        // Return the result.
        String retval;
        // The two trailing arguments are the result strings, so the formatter's answer comes back
        // already in the function's output form. Case and null handling rest with the formatter.
        retval = sIndexOf.Format(args[0], args[1] ,"1", "0");

        return retval;
    }
    /// <summary>
    /// Static, so one formatter serves every evaluation.
    /// </summary>
    private static StartsWithFormatter sIndexOf = new StartsWithFormatter();
}
}
