/*
 * Implements jsonescape, which takes no arguments. wD passes the attribute value straight to
 * StringUtil.vL and ignores values, while GetRootName returns the help schema.
 */
using System;
using DataProvider;
namespace DataProvider {
class JsonEscapeFormatter : AttributeFormatterBase, IPathResolver {
public string GetRootName() {
  string schema = @"<rsb:info title='[rss:attr | jsonescape()]' desc='Converts the attribute value to a JSON-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A JSON-escaped version of the attribute value.'/></rsb:info>";
  return schema;
}
public override string wD(string value, string[] values) {
  return StringUtil.vL(value);
}
}
}
