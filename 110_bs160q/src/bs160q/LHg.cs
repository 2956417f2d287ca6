/*
 * Turns a byte count in the attribute value into a readable size. It divides by powers of 1024
 * into GB, MB or KB with up to two decimals, and uses plain bytes below 1024.
 */
namespace bs160q 
{ 
  using System;
  internal class LHg : LBc, Ze
  {
    public String fx() {
      String val = "<rsb:info title='[rss:attr | " + LBL.gV(this) +
    "([bytes])]' desc='Returns a readable, formatted size.'>" +
    "  <input name='bytes' desc='The optional size in bytes.'/>" +
    "  <output desc='The formatted size.'/></rsb:info>";
      return val;
    }

    public override String sQ(String attr, String[] parms)
    {
      
      String retVal = "";
      try
      {
        // double.Parse uses the current culture. Non-numeric text throws here and is rethrown
        // below as Lva named "GetFileSize" with the parse message.
        double size = double.Parse(attr);
        if(size >= (1024 * 1024 * 1024))
        {
          // "##.##" drops trailing zeros, so 1536 bytes gives "1.5 KB" and 1024 gives "1 KB".
          retVal = string.Format("{0:##.##}", size / (1024 * 1024 * 1024)) + " GB";
        }
        else if (size >= 1024 * 1024)
        {
          retVal = string.Format("{0:##.##}", size / (1024 * 1024)) + " MB";
        }
        else if (size >= 1024)
        {
          retVal = string.Format("{0:##.##}", size / (1024)) + " KB";
        }
        else 
        {
          // Under "##" a size of 0 formats as an empty string, which gives " Bytes".
          retVal = string.Format("{0:##}", size) + " Bytes";
        }
  
      } 
      catch(Exception e)
      {
        throw new Lva("GetFileSize", e.Message);
      }
  		return retVal;
    }

  }
}
