/*
 * Parses the attribute value and an optional argument with DecimalHelper, combines them with
 * NumericValue.W and formats the result back to text. GetRootName returns the help schema.
 */
using System;
using DataProvider;
namespace DataProvider {
class SubtractFormatter : AttributeFormatterBase, IPathResolver {
public string GetRootName() {
  string schema = @"<rsb:info title='[rss:attr | " + StringUtil.xf(this) + @"([value])]' desc='Returns the difference between the numeric attribute value and the value specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to subtract the attribute value by.' default='1' /><output desc='Result of subtracting the specified parameter value from the attribute value .'/></rsb:info>";
  return schema;
}
public override string wD(string value, string[] values) {
	NumericValue objDecimal = DecimalHelper.ParseDecimal(value, NumericValue.Q);
	// The value built from 1L is the second operand when no argument is given. When an argument is
	// present, that value is passed to ParseDecimal alongside the argument text.
	NumericValue objDecimal2 = NumericValue.Dg(1L);
	if (values!=null && values.Length > 0) {
		objDecimal2 = DecimalHelper.ParseDecimal(values[0], objDecimal2);
	}
	return DecimalHelper.FormatDecimal(objDecimal.W(objDecimal2));
}
}
}
