/*
 * Chooses between two caller-supplied strings, "true" and "false" by default, depending on whether
 * the year read from the attribute value passes ValueNormalizer.e.
 */
namespace Formatters
{
	internal class IsLeapFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "([ifleap][, ifnotleap])]' desc='Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.'" + ">" + "<ns prefix='Date'           name=http://www.vendor.example/formatters/date /><input name='ifleap'    desc='The optional value returned if the attribute value is a leap year.' default='true'  /><input name='ifnotleap' desc='The optional value returned if the attribute value is not a leap year.' default='false' /><output desc='True (or ifleap) if the year is leap. False (or ifnotleap) otherwise.' /></rsb:info>";
			
			return r;
		}
		public override string Evaluate(string a, string[] b)
		{
			string des = (((((b != null && b.Length > 0)))) ? (b[0]) : ("true"));
			string ret = (((((b != null && b.Length > 1)))) ? (b[1]) : ("false"));
			
			// When HttpUtil.To reports true for the attribute value, the second result is returned
			// without reading a year.
			if (!(((!HttpUtil.To(a)))))
			{
				return ret;
			}
			
			int year;

			// The year comes from HttpUtil.P with 1 as its second argument; with b = {"yes"}, the
			// result is "yes" when ValueNormalizer.e accepts the year and "false" otherwise.
			year = HttpUtil.P(a, 1);
			
			return ValueNormalizer.e(year) ? des : ret;
		}
	}
}
