/*
 * Joins a path from the first parameter onto the attribute value. A parameter starting with "/" is
 * returned alone, and a base starting with "~" is combined segment by segment. Any other base goes
 * through Uni.j and then Path.GetFullPath, which resolves it against the current directory.
 */
using System;
using System.IO;

namespace dorvaTor {
  class Uho : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | pathcombine(path)]' desc='Combines two path strings.'><ns prefix='Path'           name='http://formatters.example/path' /><input name='path' desc='The path to be combined with the path represented by the attribute value.' required='true'/><output desc='The combined path.' /></rsb:info>";
    }
    
		public override string Ge(string input, string[] parameters) {
    	if (parameters.Length < 1)
    		throw new UgQ(Uni.fM(this), "You must set one parameter.");
    		
      string origPath = input;
      string path = parameters[0];
      if (path.StartsWith("/")) return path;

      if (origPath.StartsWith("~")) {
				// Trailing slashes are trimmed first. If the tokens of path are "..", "c", then
				// "~/a/b" becomes "~/a" and then "~/a/c", gaining a final "/" when path ends with
				// one.
				origPath = Remove(origPath, '/');
      
				string[] tokens = UlQ.j(path, "/");
				for (int i = 0; i < tokens.Length; i ++) {
					if (tokens[i].Equals("..")) {
						origPath = UlQ.I(origPath, 0, origPath.LastIndexOf('/'));
					}
					else {
						origPath = origPath + "/" + tokens[i];
					}
				}
				if (path.EndsWith("/") && !origPath.EndsWith("/")) {
					origPath += "/";
				}
			}
			else {
      	origPath = Uni.j(origPath, path);
      	origPath = Path.GetFullPath(origPath);
			}
			
			return origPath;
    }
    
    private string Remove(string input, char c) {
      string ret = input;
      for (int i = input.Length -1; i >= 0; i--) {
        if (input[i] == c) {
          ret = UlQ.I(ret, 0, ret.Length - 1);
        }
        else break;
      }
      return ret;
    }
  }
}
