/*
 * Decides whether the parameter path lies under the attribute path by comparing the path text of
 * two FileLocation objects. The result is "true"/"false", or the optional replacement strings
 * given in the second and third parameters.
 */
using System;
using System.IO;

namespace rro150C {
  class FSFormatter_IsChild : FSFormatter, iRIFormatterInformation  {
    public string Get() {
      return "<rsb:info title='[rss:attr | " + Utils.getName(this) + "(path"
              + "[, ifchild]"
              + "[, ifnotchild]"
              + ")]' desc='Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.'>"
              + "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />"
        + "<input name='path' desc='The path to compare with the path represented by the attribute value.' required='true' />"
        + "<input name='ifchild'    desc='The optional value returned if the parameter value is a child of the path represented by the attribute value.' default='true'  />"
        + "<input name='ifnotchild' desc='The optional value returned if the parameter value is not a child of the path represented by the attribute value.' default='false' />"
        + "<output desc='The string true/false or ifchild/ifnotchild as described.'/></rsb:info>";
    }
    public override string Save(string val, string[] parameters) {
      if (parameters.Length < 1) {
        throw new RIFormatterException(Utils.getName(this), "You must set one parameter.");
      }

      // The attribute value is the parent, and the first parameter is the candidate child.
      FileLocation parent = new FileLocation(val);
      FileLocation child = new FileLocation(parameters[0]);

      bool isChild = false;
      try {
        // This is a prefix test on path text that must end on a path segment boundary.
        string parentPath = parent.getPath();
        string childPath = child.getPath();
        // For parent "C:\a", the child "C:\a\b" passes because the character after the prefix is a
        // separator, while "C:\ab" fails on 'b'. Equal paths also count as a child, and the
        // comparison is case-sensitive. The short-circuit makes sure childPath is longer than
        // parentPath before the indexer runs.
        isChild = childPath.StartsWith(parentPath)
          && (childPath.Length == parentPath.Length
            || parentPath.EndsWith("\\") || parentPath.EndsWith("/")
            || childPath[parentPath.Length] == '\\' || childPath[parentPath.Length] == '/');
      } catch (Exception) {
        // Any exception in the comparison, including one from getPath, is treated as not a child
        // and is not passed on.
        isChild = false;
      }

      string ifchild = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
      string ifnotchild = parameters != null && parameters.Length > 2 ? parameters[2] : "false";

      string returnValue = isChild ? ifchild : ifnotchild;

      return returnValue;
    }
  }
}
