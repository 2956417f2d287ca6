/*
 * Implements CURRENT_DATE: @or takes at most one format argument and returns the text that cl
 * produces for it on the Yk.X() value.
 */
namespace bn230O
{
    internal class CPm : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='CURRENT_DATE()' desc='Returns the current datetime value.'><ns prefix=SqlDate         name=http://www.formatters.example/string /><input name='outputformat' desc='The format specifier. Valid specifiers: d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='Returns the current system time stamp.' xs:type='datetime'/></rsb:info>";
        }

        public override string @or(string[] args)
        {
            // More than one argument is an error; zero or one is accepted.
            if ((args.Length > 1)) {
                throw CPU.O("current_date", "You must set one parameter.");
            }
            // With no argument the format defaults to "G". A given argument, such as "MM/dd/yy" or
            // "file", is passed through unchanged.
            string result = Yk.X().cl(((args != null) 
                            && (args.Length > 0)) ? args[0] : "G");
            return result;
        }
    }
}
