/*
 * Implements DATEFROMPARTS: @or parses year, month and day from three text arguments and builds
 * the result from a Yk value created with them. Each part gets its own error message when it fails
 * to parse.
 */
namespace bn230O
{
    using System;
    
    internal class CPP : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='DATEFROMPARTS(integer_year, integer_month, integer_day)' desc='Returns the datetime value for the specified year, month, and day.'><ns prefix=SqlDate         name=http://www.formatters.example/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><output desc='The datetime expression for the specified year, month, and day.' xs:type='datetime'/></rsb:info>";
        }
        
        public override string @or(string[] args)
        {
            // The check lets one to three arguments through. With fewer than three, reading
            // args[1] or args[2] throws inside its try, so a single argument reports "Month is not
            // a valid value."
            if (((args.Length < 1) 
                        || (args.Length > 3))) {
                throw CPU.O(lk.HZ(this), "You must set three parameters.");
            }
            int year;
            try {
                // Any int.Parse failure, including a null argument, becomes the year error.
                year = int.Parse(args[0]);
            }
            catch (System.Exception ) {
                throw CPU.O(lk.HZ(this), "Year is not a valid value.");
            }
            int month;
            try {
                month = int.Parse(args[1]);
            }
            catch (System.Exception ) {
                throw CPU.O(lk.HZ(this), "Month is not a valid value.");
            }
            int day;
            try {
                day = int.Parse(args[2]);
            }
            catch (System.Exception ) {
                throw CPU.O(lk.HZ(this), "Day is not a valid value.");
            }
            string result = new Yk(year, month, day).b();
            return result;
        }
    }
}
