/*
 * Reports the attribute's character count as text, with Any.RT producing the string from the
 * count.
 */
namespace valritec
{

	// Returns the number of characters in the attribute.
	internal class ART : Ank, gU
    {
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='The number of characters.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    string result;
            // When Any.Rx(value) holds, the count is taken as 0, so value.Length is never read in
            // that branch.
            if (Any.Rx(value))
            {
                result = Any.RT(0);
            }
            else
            {
                result = Any.RT(value.Length);
            }

			return result;
		}

		public ART()
		{
	}
    }
}
