/*
 * Rounds the attribute value, read as a double, to a number of decimal places by scaling with a
 * power of ten, rounding and scaling back. GetRootName returns the help schema.
 */
using System;
using DataProvider;
namespace DataProvider {
class RoundFormatter : AttributeFormatterBase, IPathResolver {
public string GetRootName() {
  string schema = @"<rsb:info title='[rss:attr | " + StringUtil.xf(this) + @"([integer_value])]' desc='Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional number of decimal places. Default is 2.' default='2' /><output desc='Result of rounding the attribute value to the specified number of decimal places.'/></rsb:info>";
  return schema;
}
public override string wD(string value, string[] values) {
  int scale = 2;
	if (values!=null && values.Length > 0) {
		scale = StringUtil.tk(values[0],2);
	}
	double number = StringUtil.tr(value, 0d);
	// A negative scale rounds left of the point: 1234 with scale -1 becomes 123.4, then 123, then
	// 1230.
	number *= System.Math.Pow(10, scale);
	// Math.Round with no mode rounds halves to even, so with scale 0 the value 2.5 becomes 2 and
	// 3.5 becomes 4.
	number = System.Math.Round(number);
	number /= System.Math.Pow(10, scale);
	return StringUtil.vG(number);
}
}
}
