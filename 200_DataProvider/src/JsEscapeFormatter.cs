/*
 * Implements jsescape by handing the attribute value and a quote flag to StringUtil.Uo.
 * GetRootName returns the help schema.
 */
using System;
using DataProvider;
namespace DataProvider {
class JsEscapeFormatter : AttributeFormatterBase, IPathResolver {
public string GetRootName() {
  string schema = @"<rsb:info title='[rss:attr | jsescape([padwithquotes])]' desc='Converts the value to a JavaScript-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='padwithquotes' desc='Whether to pad quotes for the escaped value.' def='false' /><output desc='A JavaScript-escaped value.'/></rsb:info>";
  return schema;
}
public override string wD(string value, string[] values) {
  bool padWithQuotes = false;
  // Only a first argument equal to true, ignoring case, turns padding on. Any other text, or no
  // argument, leaves it off.
  if (values != null && values.Length > 0 && "true".Equals(values[0].ToLower())) {
    padWithQuotes = true;
  }
  return StringUtil.Uo(value, padWithQuotes);
}
}
}
