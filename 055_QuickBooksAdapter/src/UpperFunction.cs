/*
 * Implements UPPER: one argument is required, null is returned as null, and any other text is
 * returned through String.ToUpper.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {

internal class UpperFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='UPPER ( character_expression )' desc='Returns the character expression with lowercase character data converted to uppercase.'><ns prefix=SqlString         name=" + "http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in uppercase.'/></rsb:info>";
        return info;
    }

    public override String Evaluate(String[] args) {
        if (args.Length != 1) {
          throw FunctionErrors.Create("upper", "You must set one parameter.");
        }

        // Parameterless ToUpper follows the current culture's casing rules, so results can differ
        // between cultures, for example for 'i' under a Turkish culture.
        if (args[0] == null) {
        	return null;
        }

        // Return the result.
        return args[0].ToUpper();
    }
}
}
