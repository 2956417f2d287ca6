/*
 * Joins all attribute values into one string with a separator, a single space by default.
 */
namespace valritec
{
	// Concatenates the values of the attribute using a separator.
	internal class AlD : gU
	{
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([separator])]' desc='Implodes multiple values to a string separated by a separator.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='separator' desc='The optional separator.' default=' ' /><output desc='All the values of the attribute concatenated using the separator.'/>.'</rsb:info>";
			return info;
		}

		public string Jh(string[] values, string[] parameters)
		{
		    var separator = " ";
		    var joined = "";
            // A null values array throws Amy; an empty array yields an empty string.
            if (values == null)
            {
                throw new Amy(Any.Ql(this), "The attribute must exist for it to be exploded.");
            }
            if (parameters != null && parameters.Length > 0)
            {
                separator = parameters[0];
            }
            for (var index = 0; index < values.Length; index++)
            {
                // The separator goes only between items: values a, b, c with separator ; give
                // a;b;c, and a single value gets no separator.
                if (index != 0)
                {
                    joined += separator;
                }
                joined += values[index];
            }

		    var result = joined;
			
				return result;
		}

		public AlD()
		{
	}
    }
}
