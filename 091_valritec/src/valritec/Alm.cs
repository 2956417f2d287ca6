/*
 * Returns one of two caller-supplied strings, depending on whether Anm.G reports true for the
 * attribute and the first parameter.
 */
namespace valritec
{
	// Returns the first specified value if the attribute value is equal to the parameter value, second specified value otherwise.
	internal class Alm : Ank, gU
	{
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | ifmatches(value[, ifmatch][, ifnotmatch])]' desc='Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise false (or ifnotmatch).'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='value'      desc='The value that will be compared with the attribute value.' required='true' /><input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  /><input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' /><output desc='The result of the match.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    string ifMatch = "true";
		    var ifNotMatch = "false";
            // The first parameter is required; an empty array throws Amy.
            if(parameters.Length < 1)
            {
                throw new Amy(Any.Ql(this), "You must set at least one parameter.");
            }
            // The second and third parameters replace the literal true and false; the defaults
            // remain when they are absent.
            if (parameters.Length > 1)
            {
                ifMatch = parameters[1];
            }
            if (parameters.Length > 2)
            {
                ifNotMatch = parameters[2];
            }

		    // Only the boolean from Anm.G picks the branch; the attribute text itself is never
		    // returned.
		    var result = Anm.G(value, parameters[0]) ? ifMatch : ifNotMatch;

			return result;
		}

		public Alm()
		{
	}
    }
}
