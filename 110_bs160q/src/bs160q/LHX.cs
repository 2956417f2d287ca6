/*
 * Deletes a run of characters from the attribute value, starting at the index in the first
 * parameter, for the count in the optional second parameter. Both values are clamped, so
 * String.Remove always gets valid arguments.
 */
namespace bs160q 
{ 
  using System;
  internal class LHX : LBc, Ze
  {
    public String fx() {
      String def = "<rsb:info title='[rss:attr | remove(integer_index[, integer_count])]' desc='Deletes characters from the attribute " +
      "value; begins at the zero-based index specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The position to begin deleting the characters.' " +
      "required='true' /><input name='count' desc='The optional number of characters to delete. If not provided all characters starting from the specified index will be deleted.'  />" +
      "<output desc='The string that represents the attribute value after the specified number of characters has been deleted.'/></rsb:info>";
      return def;
    }

    public override String sQ(String attr, String[] parms)
    {

      if(parms.Length < 1)
      {
        throw new Lva(LBL.gV(this), "You must set at least one parameter.");
      }
      // When LBL.BH(attr) is true the result is an empty string.
      if(LBL.BH(attr))
      {
        return "";
      }

      // A negative start is raised to 0.
      int start = Math.Max(LBL.w(parms[0], 0), 0);

      // A start at or past the end deletes nothing.
      if(start >= attr.Length)
      {
        return attr;
      }

      // With no second parameter the count is the whole length, which deletes through to the end.
      int num = parms.Length > 1 ? LBL.w(parms[1], attr.Length) : attr.Length;

      if(num <= 0)
      {
        return attr;
      }
      else
      {
        // The count is capped at the characters left: "abcdef" with start 2 and count 10 removes
        // Min(10, 4) = 4 and returns "ab".
        return attr.Remove(start, Math.Min(num, attr.Length - start));
      }
      
    }
  }
}
