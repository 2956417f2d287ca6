/*
 * Decides whether the attribute path lies at or under the path in the first parameter by comparing
 * the strings from Ahm.U of each. It then returns one of two caller-supplied strings.
 */
using System;

namespace valritec
{
	// Returns the first specified value if the attribute value is a child of the specified path; second specified value otherwise.
	internal class Aln : Ank, gU
	{
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "(path[, ifchild][, ifnotchild])]' desc='Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><input name='path' desc='The path to compare with the path represented by the attribute value.' required='true' /><input name='ifchild'    desc='The optional value returned if the parameter value is a child of the path represented by the attribute value.' default='true'  /><input name='ifnotchild' desc='The optional value returned if the parameter value is not a child of the path represented by the attribute value.' default='false' /><output desc='The string true/false or ifchild/ifnotchild as described.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    Ahm childPath, parentPath;
		    var isChild = false;

		    string ifChild, ifNotChild, result;
		    if(parameters.Length < 1)
            {
                throw new Amy(Any.Ql(this), "You must set one parameter.");
            }
            // Ahm construction sits outside the try, so failures there propagate; only failures
            // from U or the comparison map to ifNotChild.
            childPath= new Ahm(value);
            parentPath = new Ahm(parameters[0]);
            try
            {
            	var childStr = childPath.U();
            	var parentStr = parentPath.U();
            	// The prefix must end at a separator boundary. When U yields /a/b for the parent,
            	// /a/b/c matches but /a/bc does not, and an equal path counts as its own child. A
            	// parent ending in / or \ accepts any continuation.
            	isChild = childStr.StartsWith(parentStr) && (childStr.Length == parentStr.Length
            		|| parentStr.EndsWith("/") || parentStr.EndsWith("\\")
            		|| childStr[parentStr.Length] == '/' || childStr[parentStr.Length] == '\\');
            }
            catch (Exception)
            {
            	isChild = false;
            }
            // The second and third parameters replace the literal true and false.
            ifChild = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
            ifNotChild = parameters != null && parameters.Length > 2 ? parameters[2] : "false";
            result = isChild ? ifChild : ifNotChild;

			return result;
		}

		public Aln()
		{
	}
    }
}
