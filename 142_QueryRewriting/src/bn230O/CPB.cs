/*
 * Implements the CURRENT_TIMESTAMP function: lW returns its XML description, and @or rejects any
 * argument and then takes its value from a shared hBU instance.
 */
namespace bn230O
{
    internal class CPB : CYD, CYi
    {
        public virtual string lW() {
            return "<rsb:info title='CURRENT_TIMESTAMP()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to GETDATE and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.formatters.example/string /><output desc='Returns the current system time stamp as a datetime value.' xs:type='datetime'/></rsb:info>";
        }

        public override string @or(string[] args)
        {
            // Any argument at all is an error, so the function only works when called with no
            // arguments.
            if ((args.Length > 0)) {
                throw CPU.O(lk.HZ(this), "No parameters are accepted.");
            }
            string result = TimestampFunction.BW("", new string[0]);
            return result;
        }

        private static hBU TimestampFunction = new hBU();
    }
}
