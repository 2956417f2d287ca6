/*
 * Takes a substring of the attribute value whose position is counted from the right, following the
 * substring descriptor. The first parameter is the index and the optional second is the length. An
 * index that is negative, or not below the value's length, leaves the value unchanged.
 */
namespace dwo240f {

internal class JrE :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter and counts to the right.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index at which the substring starts from the right.' required='true' /><input name='length' desc='The optional length of characters from the start index. The substring to the end is returned if length is not specified.'/><output desc='The substring.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    if(parameters.Length < 1) {
      throw new MelmeTro.RSBException(
        dwo240f.LA.hn((object)this), 
        "You must set one parameter.");
    }

    int index = 
      dwo240f.LA.LQ(parameters[0], 0);
    int length = 
      parameters.Length > 1 ? 
      dwo240f.LA.LQ(parameters[1], -1) : -1;

    if(
      index >= 0 && 
      value.Length > index) {
      // JqD.Q receives positions mirrored from the end. For abcdef with index 1 and length 2,
      // length becomes min(6, 3) = 3 and Q receives 3 and 5. Without a length, Q receives 0 and 5.
      if(length < 0) {
         value =
           dwo240f.JqD.Q(value, 
             0, value.Length - index);
      }
      else {
        length = 
          System.Math.Min(value.Length, 
            index + length);
        value =
          dwo240f.JqD.Q(value, 
            (value.Length - length),
            (value.Length - index));
      }
    }

    string result = value;

    return result;
  }

  public JrE() {
  }
}

}
