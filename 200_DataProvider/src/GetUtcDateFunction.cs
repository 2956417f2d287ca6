/*
 * Implements GETUTCDATE. With no argument, it hands the call to a new SysUtcDateTimeFunction. With
 * one argument, a string goes through DateTimeParser.q, a DateTimeParser is used as is, and bM is
 * called on the value and its result returned. An exception from q, or any other argument type,
 * yields null.
 */
using System;
namespace DataProvider {
    internal class GetUtcDateFunction : ScalarFunction {
        public GetUtcDateFunction() : base("GETUTCDATE", 6, 0, 1) { }

        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            if (args != null && args.Length > 0) {
                object o = args[0];
                DateTimeParser value = null;

                if (o is string) {
                    try {
                        value = DateTimeParser.q((string)o);
                    }
                    catch (Exception) {
                    }
                }
                else if (o is DateTimeParser) {
                    value = (DateTimeParser)o;
                }

                if (value != null) {
                    return value.bM();
                }
            }
            else {
                SysUtcDateTimeFunction sysUtc = new SysUtcDateTimeFunction();
                return sysUtc.Evaluate(context, args);
            }
            return null;
        }
    }
}
