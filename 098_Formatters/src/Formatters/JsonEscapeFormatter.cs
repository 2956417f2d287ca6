/*
 * Returns whatever HttpUtil.Tv produces from the attribute value; any parameters in b are ignored,
 * and GetDocumentation lists no inputs.
 */
namespace Formatters
{
	using System;
	
	internal class JsonEscapeFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | jsonescape()]' desc='Converts the attribute value to a JSON-escaped, single-line string.'" + ">" + "<ns prefix=String         name=http://www.vendor.example/formatters/string /><output desc='A JSON-escaped version of the attribute value.'/></rsb:info>";
			
			return r;
		}
		public override string Evaluate(string a, string[] b)
		{
			string str = HttpUtil.Tv(a);
			return str;
		}
	}
}
