/*
 * Supplies only the SYSDATETIME descriptor; the class defines no Evaluate of its own, so
 * evaluation comes from ParameterlessFunctionBase.
 */
using QuickBooksAdapter;

namespace QuickBooksAdapter {
internal class SysDateTimeFunction : ParameterlessFunctionBase, IFunctionInfo {

    /// <summary>
    /// Here GetInfo overrides a base-class member instead of implementing IFunctionInfo directly.
    /// </summary>
    public override string GetInfo() {
        string info = "<rsb:info title='SYSDATETIME()' desc='Returns the current time stamp as a datetime value of the database system. It is equal to GETDATE and CURRENT_TIMESTAMP.'>" +
                      "<ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='Returns the current time stamp of the database system.' xs:type='datetime'/></rsb:info>";
        return info;
    }
}
}
