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
      // Indexes are first taken from the trimmed copy, but cuts apply to the untrimmed val, so
      // leading whitespace can shift the first cut.
      attr = attr.Trim();
      int start = attr.IndexOf('<');
      int end = attr.IndexOf('>');

      // Stops at the first '>' that comes before a '<': "a>b<c>" is returned unchanged.
      while (start >= 0 && end > 0 && end > start){
        val = Lja.O(val, 0, start) + Lja.O(val, end + 1);
        start = val.IndexOf('<');
        end = val.IndexOf('>');
      }
    }
    return val;
    }

  }
}
