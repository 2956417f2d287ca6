/*
 * Checks that every character of the attribute is a letter or digit and returns one of two
 * caller-supplied strings; Alk inherits the behaviour unchanged.
 */
namespace valritec
{

	// Returns ifalphanum if the attribute value is entirely alphanumeric and contains at least one character.  Otherwise, ifnotalphanum is returned.
	internal class AlU : Ank, gU
	{
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([ifalphanum][, ifnotalphanum]) ]' desc='Returns true (or ifalphanum) if all characters in the attribute value are alphanumeric and there is at least one character, false (or ifnotalphanum) otherwise.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='ifalphanum' desc='The optional value returned if the attribute value contains only alphabetic or numeric characters.' default= 'true' /><input name='ifnotalphanum' desc='The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.' default= 'false' /><output desc='The string true/false or ifalphanum/ifnotalphanum as described.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    // The first and second parameters replace the literal true and false; a null
		    // parameters array keeps both defaults.
		    string ifAlphaNum = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
		    var ifNotAlphaNum = parameters != null && parameters.Length > 1 ? parameters[1] : "false";
		    int index;
		    char ch;
		    string result;
            // When Any.Rx(value) holds, the result is ifNotAlphaNum without any scanning.
            if(Any.Rx(value))
            {
                result = ifNotAlphaNum;
            }
            else 
            {
		        for(index=0;index<value.Length;index++) 
                {
				    ch=value[index];
				    // char.IsLetterOrDigit follows Unicode categories, so letters such as é and
				    // digits from other scripts pass, while spaces, underscores and punctuation
				    // fail. The scan stops at the first failing character.
				    if(!char.IsLetterOrDigit(ch)) 
                    {
				        result = ifNotAlphaNum;
		
					    return result;
				    } 
		        }

                result = ifAlphaNum;
            }

			return result;
		}

		public AlU()
		{
	}
    }
    
	#region isalphanumeric
	// Returns ifalphanum if the attribute value is entirely alphanumeric and contains at least one character.  Otherwise, ifnotalphanum is returned.
	internal class Alk : AlU
	{
	}
	#endregion
}
