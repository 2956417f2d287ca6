/*
 * Builds a string of count characters, eight by default, that alternates digits with letters, for
 * the randomtext descriptor. Each character is an offset from '0', 'A' or 'a' by LA.hQ's result.
 */
using MelmeTro;

namespace dwo240f {

internal class JNh :
  dwo240f.JEI, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[ rss:attr | randomtext([integer_count])]' desc='Returns random text for the specified amount of characters.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name='count' desc='The optional number of characters to return. The default is 8.' default='8'/><output desc='The random text.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    int count = 8;
    // Only exactly one parameter sets the count. With two or more parameters, or when LA.LQ
    // throws, the count stays at 8.
    if(parameters.Length == 1) {
      try {
        count = 
          dwo240f.LA.LQ(parameters[0], 8);
      }
      catch(System.Exception) {
      }
    }

    string text = "";
    for(int index=0; index<count; index++) {
      // Even positions take a digit, odd positions divisible by 3 take an uppercase letter, and
      // the other odd positions take a lowercase one. A count of 6 gives digit, lower, digit,
      // upper, digit, lower.
      if((index % 2) == 0) {
        text += (char)('0' + 
          dwo240f.LA.hQ(10));
      }
      else if((index % 3) == 0) {
        text += (char)('A' + 
          dwo240f.LA.hQ(26));
      }
      else {
        text += (char)('a' + 
          dwo240f.LA.hQ(26));
      }
    }
    string result = text;
    return result;
  }

  public JNh() {
  }
}

}
