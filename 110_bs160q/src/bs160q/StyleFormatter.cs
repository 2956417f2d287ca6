using System.Net;

namespace bs160q
{
	internal class StyleFormatter : SingleValueFormatter, Ze
	{
		public string fx()
		{
			string text = string.Concat(new string[]
			{
				"<rsb:info title='[rss:attr | ",
				LBL.gV(this),
				"(style)]' desc='Adds style to the string represented by the attribute value.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input  name='style' desc='The style to apply to the string represented by the attribute value.' required='true' /><output desc='The string after the style was added.' /></rsb:info>"
			});
			return text;
		}

		public override string sQ(string value, string[] parameters)
		{
			// Only the first parameter is used; any extra ones are ignored.
			if (parameters.Length < 1)
			{
				throw new Lva(LBL.gV(this), "You must set one parameter.");
			}
			// Both style and value are HTML-encoded, so a quote in the style cannot end the
			// attribute, e.g. value a<b becomes a&lt;b inside the span.
			string fromAttribute = "<span style=\"" + WebUtility.HtmlEncode(parameters[0]) + "\">" + WebUtility.HtmlEncode(value) + "</span>";
			return fromAttribute;
		}
	}
}
