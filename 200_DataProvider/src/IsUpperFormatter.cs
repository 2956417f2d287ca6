/*
 * Implements the isupper template function. GetRootName supplies the help schema, and wD scans the
 * attribute value letter by letter and returns one of two caller-chosen strings.
 */
using System;
using DataProvider;
namespace DataProvider {
/// <summary>
/// Template function isupper: each letter is tested with char.IsUpper; other characters are skipped.
/// </summary>
class IsUpperFormatter : AttributeFormatterBase, IPathResolver {
public string GetRootName() {
  string schema = @"<rsb:info title='[rss:attr | isupper([ifupper][, ifnotupper])]'desc='Returns true (or ifupper) if all letters in the attribute value are uppercase and there is at least one character that is a letter, false (or ifnotupper) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='ifupper' desc='The optional value returned if the attribute value is uppercase.' default= 'true' /><input name='ifnotupper' desc='The optional value returned if the attribute value is not uppercase.' default= 'false' /><output desc='The string true/false or ifupper/ifnotupper as described.'/></rsb:info>";
  return schema;
}
public override string wD(string value, string[] values) {
  // Each default applies to its own position, so passing one argument changes only the upper-case
  // answer and keeps false for the other case.
  string ifupper = values != null && values.Length > 0 ? values[0] : "true";
  string ifnotupper = values != null && values.Length > 1 ? values[1] : "false";
  if (StringUtil.vO(value))
    return ifnotupper;
  // Tracks whether any letter was seen. A value of only digits or punctuation, such as "123", must
  // yield ifnotupper even though no letter failed the test.
  bool hasLetter = false;
  for (int i = 0; i < value.Length; ++i) {
    // Digits, spaces and punctuation are skipped, so "AB1" returns ifupper.
    if (!char.IsLetter(value[i]))
      continue;
    hasLetter = true;
    if (!char.IsUpper(value[i]))
      return ifnotupper;
  }

  return hasLetter ? ifupper : ifnotupper;

}
}
}
