/*
 * Implements UNICODE: returns, as decimal text, the numeric value of the first char of the single
 * argument, or "0" when there is none.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {

internal class UnicodeFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='UNICODE(ncharacter_expression)' desc='Returns the integer value defined by the Unicode standard of the first character of the input expression.'>" +
                      "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='ncharacter_expression' desc='The Unicode character expression.' req=true/><output desc='The integer code as defined by the Unicode standard of the first " +
                      "character.' xs:type='int'/></rsb:info>";
        return info;
    }
    /// <summary>
    /// The char cast reads one UTF-16 code unit, so "A" gives "65". A character outside the Basic
    /// Multilingual Plane yields its high surrogate value, not its full code point.
    /// </summary>
    public override String Evaluate(String[] args) {
        if (args.Length != 1) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "You must set one parameter.");
        }

        // Return zero for null or an empty string.
        if (args[0] == null || args[0].Length == 0) {
           // Null and "" both give "0", the same text as a string starting with the NUL character.
           return ("" + 0);
        }

        // Return the result.
        return ("" + (int)args[0][0]);
    }
}
}
