/*
 * Returns AnB.a() formatted with the fixed specifier file, never reading the attribute or its
 * parameters.
 */
namespace valritec
{
	// Returns the date and time value for the file represented by the attribute.
	internal class ARU : AnQ, gU
    {

		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this).ToLower() + "()]' desc='Returns the date and time for the current system file time.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><output desc='Current system file time expressed as a date and time.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    // Because the specifier is fixed, any format parameter passed by the caller has no
		    // effect.
		    var result = AnB.a().d("file");
			
				return result;
		}

		public ARU()
		{
	}
    }
}
