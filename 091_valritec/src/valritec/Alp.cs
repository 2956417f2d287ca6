/*
 * Checks that every character of the attribute is a letter and returns one of two caller-supplied
 * strings; Alh inherits the behaviour unchanged.
 */
namespace valritec
{
   // Returns ifalpha if the attribute value is entirely alphabetical and contains at least one character.  Otherwise, ifnotalpha is returned.
	internal class Alp : Ank, gU
	{
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([ifalpha][, ifnotalpha])]' desc='Returns true (or ifalpha) if all characters in the attribute value are alphabetic and there is at least one character, false (or ifnotalpha) otherwise.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='ifalpha' desc='The optional value returned if the attribute value is alphabetic.' default= 'true' /><input name='ifnotalpha' desc='The optional value returned if the attribute value is not alphabetic.' default= 'false' /><output desc='The string true/false or ifalpha/ifnotalpha as described.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    // The first and second parameters replace true and false; a null parameters array
		    // keeps both defaults.
		    string ifAlpha = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
		    var ifNotAlpha = parameters != null && parameters.Length > 1 ? parameters[1] : "false";
		    int index;
		    char ch;
		    string result;
		    // When Any.Rx(value) holds, the result is ifNotAlpha without any scanning.
		    if(Any.Rx(value))
            {
                result = ifNotAlpha;
            }
            else 
            {
		        for(index=0;index<value.Length;index++) 
                {
                	ch=value[index];
                    // char.IsLetter covers all Unicode letters, so é passes, while spaces, hyphens
                    // and digits fail, as in well-known or abc1. The first failure ends the scan.
                    if(!char.IsLetter(ch))
                    {
                        result = ifNotAlpha;

            			return result;
                    }
                }

                result = ifAlpha;
            }

			return result;
		}

		public Alp()
		{
	}
    }
    
	#region isalphabetic
	/// <summary>
	/// Same behaviour as Alp under another class name.
	/// </summary>
	internal class Alh : Alp
	{
	}
	#endregion
}
