/*
 * Deletes characters from the attribute value starting at an index, for the remove descriptor.
 * Out-of-range requests are clamped, not rejected: a negative index becomes 0, and an index past
 * the end or a count of zero or less returns the value unchanged. A count that reaches past the
 * end deletes to the end. A value that LA.Gh flags yields an empty string.
 */
namespace dwo240f {

internal class JrJ :
  dwo240f.JEP, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | remove(integer_index[, integer_count])]' desc='Deletes characters from the attribute value; begins at the zero-based index specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The position to begin deleting the characters.' required='true' /><input name='count' desc='The optional number of characters to delete. If not provided all characters starting from the specified index will be deleted.' required='false' /><output desc='The string that represents the attribute value after the specified number of characters has been deleted.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    if(parameters.Length < 1) {
      throw new MelmeTro.RSBException(
        dwo240f.LA.hn((object)this),
        "You must set at least one parameter.");
    }

    string result;
    if(
      dwo240f.LA.Gh(value)) {
      result = "";
    }
    else {
      int index =
        System.Math.Max(dwo240f.LA.LQ(parameters[0], 0), 0);

      if(index >= value.Length) {
        return value;
      }

      int count = 
        parameters.Length > 1 ? 
        dwo240f.LA.LQ(
          parameters[1], 
          value.Length) : 
        value.Length;

      if(count <= 0) {
        return value;
      }

      // For abcdef, index 1 with count 2 gives adef. Index 2 with count 10 deletes min(10, 4) = 4
      // characters and gives ab.
      result = 
        value.Remove(index, 
          System.Math.Min(count, 
            (value.Length - index)));
    }

    return result;
  }

  public JrJ() {
  }
}

}
