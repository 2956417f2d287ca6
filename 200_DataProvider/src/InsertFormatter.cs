/*
 * Inserts the second argument's text into the attribute value at the position given by the first
 * argument. The position is forced into the string's bounds, so it never causes an out-of-range
 * error.
 */
using System;

namespace DataProvider
{
	class InsertFormatter : AttributeFormatterBase, IPathResolver {

        public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | insert(integer_index, string)]' desc='Inserts the specified string at the specified index.'>"  
                  +"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"  
                  +"<input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' />"  
                  +"<input name='string' desc='The string to insert into the original value.' required='true' />"  
                  +"<output desc='The updated string.'/>"  
                  +"</rsb:info>";
            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			// Both the index and the text are required; fewer than two arguments throws.
			if(args.Length < 2) 
			{
				throw new DetailedException(StringUtil.GetTypeName(this), "Not enough arguments.");
			}
			
			// An index that ToInt cannot read becomes 0, and the index is then clamped to
			// 0..value.Length. Example: value "abc" with args {"10","X"} clamps to 3 and gives
			// "abcX"; args {"-2","X"} gives "Xabc".
			int index = StringUtil.ToInt(args[0], 0);
			index = Math.Max(index, 0);
			index = Math.Min(index, value.Length);

			string insertText = args[1];

			string result = StringSlicer.Substring(value, 0, index) + insertText + StringSlicer.Substring(value, index);

			return result;
		}
	}
}
