/*
 * Wraps each whole-word, case-insensitive occurrence of a keyword in the attribute value in a
 * yellow-background span. Matching uses a regular expression built from the HTML-encoded keyword.
 */
using System;
using System.Text.RegularExpressions; 

namespace DataProvider
{
	class KeywordHighlighter : AttributeFormatterBase, IPathResolver {
        public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | "+StringUtil.GetTypeName(this)+"(keyword)]' desc='Highlights occurrences of the specified keyword for easier viewing.'>" +
                  "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />" +
                  "<input name='keyword' desc='The keyword to highlight.' required='true'/>" +
                  "<output desc='The highlighted HTML string.' />" +
                  "</rsb:info>";            
            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
            string result, replacement, pattern;
			
			// The keyword argument is required; an empty args array throws.
			if(args.Length < 1) 
			{
				throw new DetailedException(StringUtil.GetTypeName(this), "You must set one parameter.");
			}

			if (StringUtil.HasValue(args[0]))
			{
				// The replacement always writes the keyword as given in the argument, not as it
				// appears in the text. Example: keyword "cat" in "Cat catalog" wraps only "Cat",
				// shows it as "cat", and leaves "catalog" alone because of the \b word boundaries.
				replacement = "<span style='background-color:#FFFF00'>" + StringUtil.HtmlEncode(args[0]) + "</span>";
				// The keyword is HTML-encoded before Regex.Escape, so matching is done against its
				// encoded form and any regex metacharacters in it are treated literally.
				pattern = "\\b" + Regex.Escape(StringUtil.HtmlEncode(args[0]))+ "\\b";
                result = Regex.Replace(value, pattern, replacement, RegexOptions.IgnoreCase);
			}
			else
			{
				// An empty keyword leaves the value unchanged.
				result = value;
			}
			
			return result;
		}
	}
}
