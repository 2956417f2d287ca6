/*
 * Combines the attribute value, as a base path, with the argument as a relative path. A relative
 * path starting with / is returned alone. A base starting with ~ is resolved by hand, walking the
 * segments yielded by WgZ.W. Any other base goes through WIS.g and then Path.GetFullPath, which
 * resolves a relative result against the current directory.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class Wol : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | pathcombine(path)]' desc='Combines two path strings.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='path' desc='The path to be combined with the path represented by the attribute value.' required='true'/><output desc='The combined path.' /></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      if (args.Length < 1) {
        throw new CodedException(WIS.Px(this), "You must set one parameter.");
      }
      String basePath = value;
      String relativePath = args[0];
      if (relativePath.StartsWith("/")) {
        return relativePath;
      } else if (basePath.StartsWith("~")) {
        basePath = TrimTrailing(basePath, '/');
        foreach (var segment in WgZ.W(relativePath, "/")) {
          if (segment.Equals("..")) {
            // A .. segment drops the last /name from basePath; with no / left, Substring(0, -1)
            // throws. Example: if the segments are .. and c, ~/a/b/ becomes ~/a/c.
            basePath = basePath.Substring(0, basePath.LastIndexOf('/'));
          } else {
            basePath += "/" + segment;
          }
        }
        if (relativePath.EndsWith("/") && !basePath.EndsWith("/")) {
          basePath += "/";
        }
        return basePath;
      } else {
        return System.IO.Path.GetFullPath(WIS.g(basePath, relativePath));
      }
    }
    private String TrimTrailing(String text, Char ch) { 
      String trimmed = text;
      for (int i = text.Length - 1; i >= 0; i--) {
        if (text[i] == ch) {
          trimmed = trimmed.Substring(0, trimmed.Length - 1);
          continue;
        }
        break; 
      }
      return trimmed;
    }
  }
}
