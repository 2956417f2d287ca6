/*
 * Joins every value of a multi-valued attribute into one string with a separator, which defaults
 * to a single space. It exposes ResolvePath rather than Apply, because it receives the whole value
 * array.
 */
using System;

namespace DataProvider
{
	class ImplodeFormatter : IPathResolver {
        public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | " + StringUtil.GetTypeName(this) + "([separator])]' desc='Implodes multiple values to a string separated by a separator.'>"  
                  +"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"  
                  +"<input name='separator' desc='The optional separator.' default=' ' />"  
                  +"<output desc='All the values of the attribute concatenated using the separator.'/>.'"  
                  +"</rsb:info>";
            return info;
        }

		public string ResolvePath(string[] value/*the given value */, string[] args/* any additional arguments*/) 
		{
			string separator = " ";
			// A null value array throws DetailedException; an empty array gives an empty string.
			if(value == null) throw new DetailedException(StringUtil.GetTypeName(this), "The attribute must exist for it to be exploded.");
			if(args != null && args.Length > 0) separator = args[0];

			SqlBuilder result = new SqlBuilder();

			// The separator is written before each element except the first. Example:
			// {"a","b","c"} with args {","} gives "a,b,c"; with no args it gives "a b c".
			for(int i=0; i<value.Length; i++)
			{
				if(i>0)
				{
					result.Append(separator);
				}
				result.Append(value[i]);
			}

			return result.ToString();
		}
	}
}
