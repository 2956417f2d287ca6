/*
 * Returns the attribute passed through Any.kI with a flag taken from the first parameter, or empty
 * text when Any.Rx(value) holds.
 */
using System;

namespace valritec
{
	// Htmlencode converts any characters that cannot appear in XML documents to escaped character strings.
	internal class Alj: Ank, gU
	{

		public string fz()
		{
			var info = "<rsb:info title = '[rss:attr | htmlencode([escapespaces])]' desc='Converts the attribute value to an HTML-encoded string.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='escapespaces' desc='The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.'/><output desc='The result of HTML encoding.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    string result;
            if(Any.Rx(value))
            {
                result = "";
            }
            else if(parameters != null && parameters.Length > 0)
            {
                // The flag is true only for the text true in any letter case, so yes or 1 count as
                // false; without a parameter, false is passed.
                result = Any.kI(value, parameters[0].ToLower().Equals("true"));
            }
            else
            {
                result = Any.kI(value, false);
            }
			
				return result;
		}

		public Alj()
		{
	}
    }
}
