/*
 * Produces a fresh GUID string on every call, ignoring the attribute; the first parameter decides
 * whether its hyphens stay.
 */
using System;

namespace valritec
{
	// Returns a new GUID.  If true is specified as a parameter, the slashes will be included.
	internal class ARg : AnQ, gU
    {
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | guid([printslashes])]' desc='Returns a new GUID.  If true is specified as a parameter, the slashes will be included.'><ns prefix=Miscellaneous    name=http://www.formatters.example/formatters/misc /><input name='printslashes' desc='The optional boolean value specifying whether to include slashes in the new GUID.' default='False'/><output desc='The new GUID.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters){
		    var printSlashes = false;
		    string guid, result;

            if(parameters != null && parameters.Length > 0)
            {
            	// Any.kg receives false as its second argument; without a parameter, hyphens are
            	// removed.
            	printSlashes = Any.kg(parameters[0], false);
            }

			guid= Guid.NewGuid().ToString();

			// Guid.ToString gives the 36-character hyphenated form, and removing the hyphens
			// leaves 32 hex digits, so 0f8fad5b-d9cb-469f-a165-70867728950e becomes
			// 0f8fad5bd9cb469fa16570867728950e.
			if(!printSlashes)
				guid = guid.Replace("-", "");

			result= guid;

		    return result;
		}

		public ARg()
		{
	}
    }
}
