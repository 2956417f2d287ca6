/*
 * HTML-encodes the attribute value through StringUtil.HtmlEncode, with an optional first argument
 * deciding whether spaces are encoded as well. GetRootName returns the matching markup.
 */
using System;

namespace DataProvider
{
	class HtmlEncodeFormatter : AttributeFormatterBase, IPathResolver {

        public string GetRootName() 
        {
            string info = "<rsb:info title = '[rss:attr | htmlencode([escapespaces])]' desc='Converts the attribute value to an HTML-encoded string.'>" +
                  "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />" +
                  "<input name='escapespaces' desc='The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.'/>" + 
                  "<output desc='The result of HTML encoding.'/>" +
                  "</rsb:info>";
            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			string result;
			// A null or empty value gives an empty string whatever the arguments are.
			if(!StringUtil.HasValue(value))
			{
				result = "";
			}
			else if(args != null && args.Length > 0)
			{
				// Only the text "true", in any letter case, turns on space escaping; "yes" or "1"
				// leave spaces alone, as do null args or no args.
				result = StringUtil.HtmlEncode(value, args[0].ToLower().Equals("true"));
			}
			else
			{
				result = StringUtil.HtmlEncode(value, false);
			}
			
			
			return result;
		}

	}
}
