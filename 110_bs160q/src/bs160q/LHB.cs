/*
 * Joins the input path with the path in the first parameter and returns the result, while fx
 * returns the formatter's XML description. A parameter starting with "/" is returned as it is. An
 * input starting with "~" has the parameter's segments added one at a time, and a ".." segment
 * shortens the running path instead of growing it. Any other input goes through LBL.C and then
 * Path.GetFullPath.
 */
namespace bs160q 
{ 
  using System;
  using System.IO;
  internal class LHB : LBc, Ze
  {
    public String fx() {
      string val = "<rsb:info title='[rss:attr | pathcombine(path)]' desc='Combines two path strings.'>" +
                   "<ns prefix='Path'           name='http://www.melmetro.com/formatters/path' />" + 
                   "<input name='path' desc='The path to be combined with the path represented by the attribute value.' required='true'/>" + 
                   "<output desc='The combined path.' /></rsb:info>";
      
      return val;
    }
    
		/// <summary>
		/// Strips every trailing '/' by scanning from the end and shortening temp once per slash,
		/// so "~/a//" becomes "~/a" and "" comes back unchanged.
		/// </summary>
		private string AdjustForTrailingSlash(string path)
		{
			string temp = path;
			for (int i = path.Length - 1; i >= 0; i--)
			{
				if (path[i] == '/')
				{
					temp = temp.Substring(0, temp.Length - 1);
				}
				else
				{
					break;
				}
			}
			return temp;
		}

		public override string sQ(String input, String[] parms)
		{
			if(parms.Length < 1)
			{
        throw new Lva(LBL.gV(this), "You must set one parameter.");
			}

			string item1 = input;
			string item2 = parms[0];
			// An absolute parameter wins and the input is ignored.
			if(item2.StartsWith("/"))
			{
				return item2;
			}
			else if(item1.StartsWith("~")) 
			{
				item1 = AdjustForTrailingSlash(item1);

				string[] splitStr = Lja.V(item2, "/");
				for(int i = 0; i < splitStr.Length; i++)
				{
					if(splitStr[i].Equals(".."))
					{
						item1 = Lja.O(item1, 0, item1.LastIndexOf('/'));
					}
					else
					{
						item1 += "/" + splitStr[i];
					}
				}

				if(item2.EndsWith("/") && !item1.EndsWith("/"))
					item1 += "/";
			}
			else
			{
				item1 = LBL.C(item1, item2);
				// GetFullPath makes a relative result absolute against the process's current
				// directory and resolves "." and ".." segments.
				item1 = System.IO.Path.GetFullPath(item1);
			}
			return item1;
		}
  }
}
