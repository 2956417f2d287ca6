/*
 * Inserts the second parameter into the attribute at the position given by the first, clamped to
 * the string's bounds.
 */
namespace valritec
{
	// Inserts a string into the attribute value at the given index.
	internal class Aly : Ank, gU
    {
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | insert(integer_index, string)]' desc='Inserts the specified string at the specified index.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' /><input name='string' desc='The string to insert into the original value.' required='true' /><output desc='The updated string.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    int index;
		    string insertion, result;
            // Both the position and the insertion text are required; fewer than two parameters
            // throws Amy.
            if (parameters.Length < 2)
            {
                throw new Amy(Any.Ql(this), "Not enough arguments.");
            }
            
            index = Any.kw(parameters[0], 0);
            // The position, read through Any.kw with 0 as its second argument, is clamped to
            // 0..Length. For value abc, 7 becomes 3 and appends, while -2 becomes 0 and prepends.
            index = System.Math.Max(index, 0);
            index = System.Math.Min(index, value.Length);
            insertion = parameters[1];

            result = AUB.k(value, 0, index) + insertion + AUB.v(value, index);
		    return result;
		}
		public Aly()
		{
	}
    }
}
