/*
 * Tests whether the numeric attribute lies in an inclusive range given by the first two parameters
 * and returns one of two caller-supplied strings.
 */
namespace valritec
{
	// Returns the first specified value if the attribute value is between the first parameter value and the second parameter value, inclusive; second specified value otherwise.
	internal class Alc : Ank, gU
	{
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | isbetween(integer_lowvalue, integer_highvalue[, ifbetween][, ifnotbetween])]' desc='Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='lowvalue' desc='The lower bound of the range to check.' required='true' /><input name='highvalue' desc='The higher bound of the range to check.' required='true' /><input name='ifbetween'    desc='The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.' default='true'  /><input name='ifnotbetween' desc='The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.' default='false' /><output desc='The string true/false or ifbetween/ifnotbetween as described.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    double number, low, high;
		    string ifBetween, ifNotBetween, result;
		    // Both bounds are required; fewer than two parameters throws Amy before any
		    // conversion.
		    if(parameters.Length < 2)
            {
                throw new Amy(Any.Ql(this), "You must set two parameters.");
            }
            // The value and both bounds go through Any.s with 0d as the second argument.
            number = Any.s(value, 0d);
            low = Any.s(parameters[0], 0d);
            high = Any.s(parameters[1], 0d);
            // The third and fourth parameters replace the literal true and false when present.
            ifBetween = parameters != null && parameters.Length > 2 ? parameters[2] : "true";
            ifNotBetween = parameters != null && parameters.Length > 3 ? parameters[3] : "false";
		    // Both ends count: with bounds 1 and 10, values 1 and 10 give ifBetween and 10.5 gives
		    // ifNotBetween. If low exceeds high, as with 10 and 1, no value passes both tests, so
		    // the result is always ifNotBetween.
		    result = number >= low && number <= high ? ifBetween : ifNotBetween;

			return result;
		}

		public Alc()
		{
	}
    }
}
