/*
 * Compares the attribute with the first parameter for numeric equality and returns one of two
 * caller-supplied strings, true and false by default.
 */
namespace valritec
{
	// Returns the first specified value if the attribute value is equal to the parameter value, second specified value otherwise.
	internal class All : Ank, gU
	{
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | isequal(value[, ifequal][, ifnotequal])]' desc='Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifequal'    desc='The optional value returned if the attribute value is equal to the parameter value.' default='true'  /><input name='ifnotequal' desc='The optional value returned if the attribute value is not equal to the parameter value.' default='false' /><output desc='The string true/false or ifequal/ifnotequal as described.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    double number, compareTo;
		    string ifEqual, ifNotEqual, result;
		    // The comparison value is required; an empty parameter array throws Amy.
		    if(parameters.Length < 1)
            {
                throw new Amy(Any.Ql(this), "You must set one parameter.");
            }
            // Both sides go through Any.s with 0d as the second argument, so equality is tested on
            // doubles, not on the original text.
            number = Any.s(value, 0d);
            compareTo = Any.s(parameters[0], 0d);
            ifEqual = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
            ifNotEqual = parameters != null && parameters.Length > 2 ? parameters[2] : "false";
		    // Double equality is exact: a computed 0.30000000000000004 against 0.3 gives
		    // ifNotEqual.
		    result = number == compareTo ? ifEqual : ifNotEqual;

			return result;
		}

		public All()
		{
	}
    }    
}
