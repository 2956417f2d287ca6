/*
 * Finds the first index of the first parameter within the attribute, optionally from a start
 * index, and returns it as text via Any.RT; ARc reuses it under another name.
 */
namespace valritec
{
	// Returns the index position of the subtring in the attribute.
	internal class ARk : Ank, gU
	{

		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "(substring[, integer_startindex]) ]' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='substring' desc='The string to search for in the attribute value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' default='0' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    int startIndex;
		    string result;
		    if(parameters.Length < 1)
            {
                throw new Amy(Any.Ql(this), "You must set at least one parameter.");
            }
            startIndex = parameters.Length > 1 ? Any.kw(parameters[1], 0) : 0;
            // The start index is clamped into 0..Length-1. For value abc, a start of 10 becomes 2
            // and -3 becomes 0. For a zero-length value, Length-1 is -1 and the Max step lifts it
            // back to 0.
            startIndex = System.Math.Min(startIndex, value.Length - 1);
            startIndex = System.Math.Max(startIndex, 0);
            // IndexOf gives -1 when the substring does not occur at or after the start.
            result = Any.RT(value.IndexOf(parameters[0], startIndex));
			
				return result;
		}

		public ARk()
		{
	}
    }
}
