/*
 * Parses the attribute value with DecimalHelper, passes it with an integer exponent to
 * NumericValue.s and formats the result back to text. GetRootName returns the help schema.
 */
using System;
using DataProvider;
namespace DataProvider {
class PowerFormatter : AttributeFormatterBase, IPathResolver {
public string GetRootName() {
  string schema = @"<rsb:info title='[rss:attr | " + StringUtil.xf(this) + @"([value])]' desc='Returns the numeric attribute value raised to the power specified by the parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional power to raise the attribute value to. Default is 2.' default='2' /><output desc='Result of raising the attribute value to the specified power.'/></rsb:info>";
  return schema;
}
public override string wD(string value, string[] values) {
  // The exponent starts at 2 when no argument is given, and 2 is also the second argument handed
  // to StringUtil.tk when one is.
  int power = 2;
	if (values!=null && values.Length > 0) {
		power = StringUtil.tk(values[0],2);
	}
	NumericValue objDecimal = DecimalHelper.ParseDecimal(value, NumericValue.Q);
	return DecimalHelper.FormatDecimal(objDecimal.s(power));
}
}
}
