/*
 * Strips every run of whitespace, including tabs and line breaks, from the attribute value in one
 * regex replacement, so "a b\n c" becomes "abc".
 */
using System;
using System.Text.RegularExpressions;

namespace dorvaTor {
  class UhP : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | nowhitespace() ]' desc='Removes the white space from the string represented by the atttribute value.'><ns prefix=String         name=http://formatters.example/string /><output desc='The string without the space.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
			return Regex.Replace(input, @"\s+", "", RegexOptions.IgnoreCase | RegexOptions.Multiline);
    }
  }
}
