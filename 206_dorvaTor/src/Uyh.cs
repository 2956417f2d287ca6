/*
 * Decides whether the path built from the attribute value lies at or under the path built from the
 * first parameter. It returns the second parameter (default "true") or the third (default
 * "false"). Both strings go through UBg and its d method before comparison, and any exception
 * there counts as not a child.
 */
using dorvaTor;
using System;
using System.IO;

namespace dorvaTor
{
  class Uyh : Unr, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "(path[, ifchild][, ifnotchild])]' desc='Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.'>" +
           "<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
           "<input name='path' desc='The path to compare with the path represented by the attribute value.' required='true' />" +
           "<input name='ifchild'    desc='The optional value returned if the parameter value is a child of the path represented by the attribute value.' default='true'  />" +
           "<input name='ifnotchild' desc='The optional value returned if the parameter value is not a child of the path represented by the attribute value.' default='false' />" +
           "<output desc='The string true/false or ifchild/ifnotchild as described.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      if (b.Length < 1) throw new UgQ(Uni.fM(this), "You must set one parameter.");
      UBg p = new UBg(a);
      UBg p2 = new UBg(b[0]);
      bool isChild = false;
      try
      {
        // A prefix test that must end at a folder boundary, so "C:\\dir2" is not a child of "C:\\dir".
        string child = p.d();
        // Trailing separators are trimmed from the parameter path so that C:\dir\ and C:\dir
        // behave alike. For the child C:\dir\sub, the character after the 6-character prefix is
        // '\', so the result is true. Identical paths are also true. StartsWith here is
        // case-sensitive, so paths that differ only in case do not match.
        string parent = p2.d().TrimEnd('\\', '/');
        isChild = child.StartsWith(parent)
          && (child.Length == parent.Length || child[parent.Length] == '\\' || child[parent.Length] == '/');
      }
      catch (Exception)
      {
        //ignored
        isChild = false;
      }
      String ifChild = ((b != null && b.Length > 1) ? b[1] : "true");
      String ifNotChild = ((b != null && b.Length > 2) ? b[2] : "false");
      String res = (isChild) ? ifChild : ifNotChild;
      return res;
    }
  }
}
