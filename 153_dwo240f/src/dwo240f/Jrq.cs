/*
 * Returns one token of the attribute value after splitting on a delimiter, for the rsplit
 * descriptor. Positive indexes count from the right, with 1 as the last token. The tokens come
 * from LA.oj, with a space as the delimiter when LA.Gh flags the given one. An index of 0, a value
 * that LA.Gh flags, or an index past either end gives an empty string.
 */
namespace dwo240f {

internal class Jrq :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | rsplit(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited with the first parameter and returns the token at the index specified by the second parameter; counts from the right.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    if(parameters.Length < 2) {
      throw new MelmeTro.RSBException(
        dwo240f.LA.hn((object)this), 
        "You must set two paramters.");
    }

    int index = 
      dwo240f.LA.LQ(parameters[1], 1);
    string result;
    if(index == 0 || 
      dwo240f.LA.Gh(value)) {
      result = "";
    }
    else {
      string delimiter =
        dwo240f.LA.Gh(
          parameters[0]) ? " " : parameters[0];

      string[] tokens =
        dwo240f.LA.oj(
          value, false, 
          delimiter);

      int tokenCount = tokens.Length;

      // Negative indexes count from the left, with -1 as the first token. If tokens were [a, b,
      // c], then 1 gives c, 3 gives a, -1 gives a, and 4 gives an empty string.
      if(index >= 1 && index <= tokenCount) {
        index = 
          (tokenCount - index);
      }
      else if(
        index < 0 && 
        ((tokenCount + index) >= 0)) {
        index = -1 - index;
      }
      else {
        return "";
      }

      result = tokens[index];
    }

    return result;
  }

  public Jrq() {
  }
}

}
