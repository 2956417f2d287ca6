/*
 * Splits the attribute value on a delimiter and returns one token, picked by a 1-based index from
 * the left or a negative index from the right. GetRootName returns the help schema.
 */
using System;
using DataProvider;
namespace DataProvider {
class Set : AttributeFormatterBase, IPathResolver {
  internal static byte[] CachedBytes;
public string GetRootName() {
  string schema = @"<rsb:info title='[rss:attr | " + StringUtil.xf(this) + @"(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited by the first parameter and returns the token at the index specified by the second parameter; counts from the left.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></rsb:info>";
  return schema;
}
public override string wD(string value, string[] values) {
	if (values.Length < 2) {
		throw new DetailedException(StringUtil.xf(this), "You must set two parameters.");
	}
	int number = StringUtil.tk(values[1], 1);
	if (number == 0 || StringUtil.vO(value)) {
		return "";
	}
	// When StringUtil.vO accepts the delimiter, a single space is used instead.
	string delim = (StringUtil.vO(values[0])) ? " " : values[0];
	string[] split = StringUtil.ti(value, false, delim);
	int length = split.Length;
	// With tokens a, b, c: index 2 returns b, -1 returns c and -3 returns a, while 4 and -4 return
	// an empty string, as 0 already did above.
	if (number >= 1 && number <= length) {
		number--;
	} else if (number >= 0 || (length + number) < 0) {
		return "";
	} else {
		number = length + number;
	}
	return split[number];
}
}
}
