/*
 * Checks that every character of the attribute is a digit and returns one of two caller-supplied
 * strings; AlR inherits the behaviour unchanged.
 */
namespace valritec
{
   	// Returns ifnum if the attribute value is entirely numeric and contains at least one character.  Otherwise, ifnotnum is returned.
	internal class Alo : Ank, gU
	{
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([ifnum][, ifnotnum])]' desc='Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='ifnum' desc='The optional value returned if the attribute value is numeric.' default= 'true' /><input name='ifnotnum' desc='The optional value returned if the attribute value is not numeric.' default= 'false' /><output desc='The string true/false or ifnum/ifnotnum as described.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    // The first and second parameters replace true and false; a null parameters array
		    // keeps both defaults.
		    string ifNum = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
		    var ifNotNum = parameters != null && parameters.Length > 1 ? parameters[1] : "false";
		    int index;
		    char ch;
		    string result;
            // When Any.Rx(value) holds, the result is ifNotNum without any scanning.
            if(Any.Rx(value)) 
            {
                result = ifNotNum;
            }
            else
            {
		        for(index=0;index<value.Length;index++) 
                {
        	        ch=value[index];
			        // char.IsDigit accepts Unicode decimal digits from any script but rejects
			        // signs and decimal points, so -5 and 1.5 give ifNotNum. The scan stops at the
			        // first failure.
			        if(!char.IsDigit(ch)) 
                    {
                        result = ifNotNum;
				        return result;
			        }
		        }

                result = ifNum;
            }
			
				return result;
		}

		public Alo()
		{
	}
    }
    
	#region isnumeric
	/// <summary>
	/// Same behaviour as Alo under another class name.
	/// </summary>
	internal class AlR : Alo
	{
	}
	#endregion
}
