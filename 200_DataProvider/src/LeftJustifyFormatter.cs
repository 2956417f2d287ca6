/*
 * Pads the attribute value to a requested width with a fill character: on the right for positive
 * widths and on the left for negative ones. GetRootName returns the help schema.
 */
using System;
using System.Text;
using DataProvider;
namespace DataProvider {
class LeftJustifyFormatter : AttributeFormatterBase, IPathResolver {
public string GetRootName() {
  string schema = @"<rsb:info title='[rss:attr | " + StringUtil.xf(this) + @"(integer_width[, character])]' desc='Returns the attribute value left-justified in a string of length specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. The default is a space.' default=' ' /><output desc='The string left justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></rsb:info>";
  return schema;
}
public override string wD(string value, string[] values) {
	StringBuilder sb;
	if (values.Length < 1) {
		throw new DetailedException(StringUtil.xf(this), "You must set at least one parameter.");
	}
	char c = ' ';
	if (values.Length > 1) {
		// Only the first character of the second argument is used, so "-*" pads with a hyphen.
		c = values[1][0];
	}
	int iWidth = StringUtil.tk(values[0], 0);
	// The magnitude gives the target length and the sign picks the side. On "abc" with fill '0',
	// width 6 yields "abc000" and width -6 yields "000abc".
	int i = System.Math.Abs(iWidth);
	// Values already at least as long as the width come back untouched and are never truncated.
	if (value.Length >= i)
		return value;
	sb = new StringBuilder();
	for (int k = 0; k < i - value.Length; k++) {
		sb.Append(c);
	}
	String padding = sb.ToString();
	return (iWidth >= 0) ? (value + padding) : (padding + value);
}
}
}
