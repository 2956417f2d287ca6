/*
 * Parses the attribute value and one required argument with DecimalHelper, combines them with
 * NumericValue.g and formats the result back to text. GetRootName returns the help schema, which
 * describes the function as a modulus.
 */
using System;
using DataProvider;
namespace DataProvider {
class ModulusFormatter : AttributeFormatterBase, IPathResolver {
public string GetRootName() {
  string schema = @"<rsb:info title='[rss:attr | " + StringUtil.xf(this) + @"(value)]' desc='Returns the modulus of the numeric attribute value divided by the specified parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The number to divide the attribute value by.' required='true' /><output desc='The modulus of the attribute value divided by the specified parameter.'/></rsb:info>";
  return schema;
}
public override string wD(string value, string[] values) {
	// The second operand has no default, so a call with no arguments throws DetailedException.
	if (values.Length < 1) {
		throw new DetailedException(StringUtil.xf(this), "You must set one parameter.");
	}
	NumericValue objDecimal = DecimalHelper.ParseDecimal(value, NumericValue.Q);
	NumericValue objDecimal2 = DecimalHelper.ParseDecimal(values[0], NumericValue.atf);
	return DecimalHelper.FormatDecimal(objDecimal.g(objDecimal2));
}
}
}
