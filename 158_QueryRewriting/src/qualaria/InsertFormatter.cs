using System;

namespace qualaria {
	/* returns an indexed string */
	/*
	 <rsb:attr>
	   <input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' />
	   <input name='string' desc='The string to insert into the original value.' required='true' />
	   <output desc='The updated string.'/>
	 </rsb:attr>
	 */
	internal class InsertFormatter : AttributeFormatter, IFormatterInfo {
		public string GetInfo() {
			string info = "<rsb:info title='[rss:attr | insert(integer_index, string)]' desc='Inserts the specified string at the specified index.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' /><input name='string' desc='The string to insert into the original value.' required='true' /><output desc='The updated string.'/></rsb:info>";
			return info;
		}
		
		public override string Format(string value, string[] parameters) 	{
			if ( parameters.Length < 2 )
				throw new ReflectionException(Utilities.GetFormatterName(this), "Not enough arguments.");

			// An index that does not parse becomes 0, which prepends the insertion.
			int index = Utilities.ToInt(parameters[0], 0);
			// The index is clamped to the range 0 to value.Length. For "abc", -5 inserts at 0 and
			// 10 appends at 3, so no out-of-range error occurs.
			index = Math.Max(index, 0);
			index = Math.Min(index, value.Length);

			string insertion = parameters[1];

			string result = StringUtilities.Substring(value, 0, index) + insertion + StringUtilities.SubstringFrom(value, index);

			return result;
		}
		
	}
}
