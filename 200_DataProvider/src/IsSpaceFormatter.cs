/*
 * Implements the isspace template function. GetRootName returns the help schema describing its two
 * optional arguments, and wD scans the attribute value and answers with one of two caller-chosen
 * strings.
 */
using System;
using DataProvider;
namespace DataProvider {
class IsSpaceFormatter : AttributeFormatterBase, IPathResolver {
public string GetRootName() {
  string schema = @"<rsb:info title='[rss:attr | isspace([ifspace][, ifnotspace])]' desc='Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, false (or ifnotspace) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='ifspace' desc='The optional value returned if the attribute value is a space.' default= 'true' /><input name='ifnotspace' desc='The optional value returned if the attribute value is not a space.' default= 'false' /><output desc='The string true/false or ifspace/ifnotspace as described.'/></rsb:info>";
  return schema;
}
public override string wD(string value, string[] values) {
  // Missing arguments fall back to true and false, so with no arguments the result reads as a
  // plain boolean string.
  string ifspace = values != null && values.Length > 0 ? values[0] : "true";
  string ifnotspace = values != null && values.Length > 1 ? values[1] : "false";
  if (StringUtil.vO(value))
    return ifnotspace;
  // Returns at the first non-white-space character, so only values made entirely of spaces, tabs,
  // newlines and similar characters reach ifspace.
  for (int i = 0; i < value.Length; ++i) {
    if (!char.IsWhiteSpace(value[i]))
      return ifnotspace;
  }

  return ifspace;

}
}
}
