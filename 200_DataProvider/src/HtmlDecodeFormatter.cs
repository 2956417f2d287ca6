/*
 * Decodes HTML entities in the attribute value through StringUtil.HtmlDecode. GetRootName returns
 * the markup describing the htmldecode formatter.
 */
namespace DataProvider
{
	class HtmlDecodeFormatter : AttributeFormatterBase, IPathResolver {
        public string GetRootName() 
        {
            string info = "<rsb:info title = '[rss:attr | htmldecode()]' desc='Converts the attribute value to an HTML-decoded string.'>" +
                 "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />" +
                 "<output desc='The result of HTML decoding.'/>" +
                 "</rsb:info>";
            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			string result;
			// A null or empty value yields an empty string, so it never reaches HtmlDecode.
			if(!StringUtil.HasValue(value))
			{
				result = "";
			}
			else
			{
				result = StringUtil.HtmlDecode(value);
			}
			return result;
		}
	}
}
