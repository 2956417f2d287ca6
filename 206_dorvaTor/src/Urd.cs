/*
 * Reports a file's size in bytes as a decimal string, treating the attribute value as a path for
 * FileInfo.
 */
using dorvaTor;
using System;
using System.IO;

namespace dorvaTor
{
  class Urd : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "()]' desc='Returns the file size from the path represented by the attribute value.'>" +
           "<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
           "<output desc='The size of the file.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      if (Uni.MB(a)) return "";
      // FileInfo.Length throws FileNotFoundException when no file exists at the path. Nothing here
      // catches it, so the error reaches the caller.
      FileInfo file = new FileInfo(a);
      return "" + file.Length;
    }
  }
}
