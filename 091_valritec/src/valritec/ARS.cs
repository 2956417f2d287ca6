/*
 * Compares the attribute with the first parameter as doubles and returns one of two
 * caller-supplied strings; ARx inherits the behaviour unchanged.
 */
namespace valritec
{
	// Returns the first specified value if the attribute value is greater than the parameter value, second specified value otherwise.
	internal class ARS : Ank, gU
	{
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "(value[, ifgreater][, ifnotgreater])]' desc='Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifgreater'    desc='The optional value returned if the attribute value is greater than the parameter value.' default='true'  /><input name='ifnotgreater' desc='The optional value returned if the attribute value is not greater than the parameter value.' default='false' /><output desc='The string true/false or ifgreater/ifnotgreater as described.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    double number, compareTo;
		    string ifGreater, ifNotGreater, result;
		    // The comparison value is required; an empty parameter array throws Amy before any
		    // conversion.
		    if(parameters.Length < 1)
            {
                throw new Amy(Any.Ql(this), "You must set one parameter.");
            }
            // Both sides go through Any.s with 0d as the second argument before comparing.
            number = Any.s(value, 0d);
            compareTo = Any.s(parameters[0], 0d);
            // The second and third parameters replace the literal results true and false when
            // present.
            ifGreater = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
            ifNotGreater = parameters != null && parameters.Length > 2 ? parameters[2] : "false";
		    // The test is strictly greater: a value converted to 5 against a parameter converted
		    // to 5 yields ifNotGreater, and 5.1 yields ifGreater.
		    result = number > compareTo ? ifGreater : ifNotGreater;

			return result;
		}

		public ARS()
		{
	}
    }
    
	#region ifgreaterthan
	/// <summary>
	/// Same behaviour as ARS under a second class name; it adds nothing.
	/// </summary>
	internal class ARx : ARS
	{
	}
	#endregion
}
