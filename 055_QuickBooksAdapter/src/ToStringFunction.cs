/*
 * Implements TOSTRING as a pass-through: the first argument is returned unchanged, including null,
 * and a null or empty argument list gives "".
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {
internal class ToStringFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='TOSTRING(string_value1)' desc='Converts the value of this instance to its equivalent string representation.'><ns prefix=SqlString         " +
                      "name=http://www.formatters.example/formatters/string /><input name='string_value1' desc='The string to be converted.' req=true/><output desc='The string value.' /></rsb:info>";
        return info;
    }
    public override String Evaluate(String[] args) {
      String retval;

        // No argument count is enforced here; arguments after the first are ignored.
        if (args != null && args.Length > 0) {
            retval = args[0];
        } else {
            retval = "";
        }

      return retval;
    }
}
}
