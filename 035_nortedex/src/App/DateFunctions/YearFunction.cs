/*
 * Implements a YEAR(date) function: Evaluate requires exactly one argument and passes it to a
 * shared formatter, while GetDescription returns fixed metadata about the input and integer
 * output.
 */
namespace App.DateFunctions
{
    internal class YearFunction : FunctionBase, IFunctionInfo
    {
        private static DateFormatter formatter = new DateFormatter();

        public string GetDescription()
        {
            string description = @"<rsb:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'><ns prefix=SqlDate         name=http://www.vendor.example/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that specifies the year of the specified date.' xs:type='int'/></rsb:info>";
            return description;
        }

        public override string Evaluate(string[] args)
        {
            string result;
            // Zero arguments or more than one raise an exception before any formatting happens.
            bool hasOneArgument = args.Length == 1;
            if (!hasOneArgument)
            {
                throw FunctionErrors.O("YEAR", "You must set one parameter.");
            }
            // The formatter's string result is returned unchanged.
            result = formatter.IU(args[0]);
            return result;
        }
    }
}
