/*
 * Produces the htmldecode result: the attribute passed through Any.QK, or empty text when
 * Any.Rx(value) holds.
 */
namespace valritec
{
	// Htmldecode converts any HTML-escaped characters to their unescaped forms.
	internal class AlA: Ank, gU
	{

		public string fz()
		{
			var info = "<rsb:info title = '[rss:attr | htmldecode()]' desc='Converts the attribute value to an HTML-decoded string.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><output desc='The result of HTML decoding.'/></rsb:info>";
			return info;
		}

        public override string Jh(string value, string[] parameters)
		{
		    string result;
            // The Any.Rx check short-circuits to empty text, so Any.QK never sees that input.
            if(Any.Rx(value))
            {
                result = "";
            }
            else
            {
                result = Any.QK(value);
            }

			return result;
		}

		public AlA()
		{
	}
    }
}
