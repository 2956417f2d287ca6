/*
 * Formatter that combines the attribute value, as a base path, with the path given in the
 * parameter. A suffix starting with "/" wins outright. A base starting with "~" is joined
 * textually segment by segment, and anything else goes through Xor.v and Path.GetFullPath.
 */
using System;
using System.IO;

namespace rjo150g {

 internal class Xui : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | pathcombine(path)]'"
   + " desc='Combines two path strings.'>"

   + "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />"

   + "<input name='path' desc='The path to be combined with the path represented by the attribute value.' required='true'/>"

   + "<output desc='The combined path.' />"

   + "</rsb:info>";
   return info;
  }

  /**
   * Formatter method.
   *
   * @param attrValue original value which needs to be formatted
   * @param paramValue an array of all the passed in parameters
   * @return formatted value
   */
  public override string Lh(string attrValue, string[] paramValue) {
   string path, suffix;
   if(paramValue.Length < 1) {
    throw new XHa(Xor.EQ(this), "You must set one parameter.");
   }

   path = attrValue;
   suffix = paramValue[0];
   // A suffix starting with "/" is returned as the whole result, ignoring the base path.
   if(suffix.StartsWith("/")) {
    return suffix;
   }
   // Paths starting with "~" are resolved as text here and are never passed to Path.GetFullPath.
   if(path.StartsWith("~")) {
    // Trailing slashes are removed first, so that appending "/" + segment does not produce doubled
    // separators.
    path = TrimTrailing(path, '/');
    // The segments come from Xry.g split on "/".
    string[] suffixSegs = Xry.g(suffix, "/");
    for(int i = 0; i < suffixSegs.Length; i++) {
     // A ".." segment passes the position of the last "/" in the current path to Xry.P. Every
     // other segment is appended after a "/".
     if(suffixSegs[i].Equals("..")) {
      path = Xry.P(path, 0, path.LastIndexOf('/'));
     } else {
      path = path + "/" + suffixSegs[i];
     }
    }
    // A trailing slash on the suffix is carried over to the result.
    if(suffix.EndsWith("/") && !path.EndsWith("/")) {
     path += "/";
    }
   } else {
    // GetFullPath resolves a relative result against the process's current directory and
    // normalizes the separators and ".." parts.
    path = Xor.v(path, suffix);
    path = Path.GetFullPath(path);
   }
   return path;
  }

  /// <summary>
  /// Walks backward from the end while characters equal charToTrim. Each match shortens the working
  /// copy through Xry.P by one length, and the walk stops at the first different character.
  /// </summary>
  private string TrimTrailing(string inputString, char charToTrim) {
   string workString = inputString;
   for(int i = inputString.Length - 1; i >= 0; i--) {
    if(inputString[i] == charToTrim) {
     workString = Xry.P(workString, 0, workString.Length - 1);
    } else {
     break;
    }
   }
   return workString;
  }
 }
}
