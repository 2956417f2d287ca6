/*
 * Floors the numeric attribute and returns it as text.
 */
namespace valritec
{
	// Returns the largest integer less than or equal to the numeric attribute value.
	internal class ARo : Ank, gU
	{
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "()]' desc='Returns the largest integer less than or equal to the numeric attribute value.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><output desc='The largest integer greater than or equal to the specified attribute value.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
			// The value goes through Any.s with 0d, then Math.Floor rounds toward negative
			// infinity, so 2.7 gives 2 and -2.3 gives -3, before Any.Rb turns the result into a
			// string.
			var result = Any.Rb(System.Math.Floor(Any.s(value, 0d)));
				
				return result;
		}

		public ARo()
		{
	}
    }
}
