namespace bs160q
{
  using System;
  /// <summary>
  /// Removes each &lt;...&gt; span from the attribute.
  /// </summary>
  internal class Lir : LBc, Ze
  {
    public String fx() {
    String val = "<rsb:info title='[rss:attr | " + LBL.gV(this)+ "()]' desc='Returns the string with any HTML markup removed.'>" +
          "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
          "<output desc='Returns the original string with any HTML markup removed.'/></rsb:info>";
    return val;
    }

    public override String sQ(String attr, String[] parms) 
    {
    String val = attr;
    if(attr.Length > 0)
    {
      // Indexes are found in and cut from val, so leading whitespace does not shift any cut.
      attr = attr.Trim();
      int start = val.IndexOf('<');
      int end = start >= 0 ? val.IndexOf('>', start) : -1;

      // Stops when no '>' follows a '<'.
      while (start >= 0 && end > 0 && end > start){
        val = Lja.O(val, 0, start) + Lja.O(val, end + 1);
        start = val.IndexOf('<');
        end = start >= 0 ? val.IndexOf('>', start) : -1;
      }
    }
    return val;
    }

  }
}
