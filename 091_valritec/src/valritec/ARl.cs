/*
 * Returns the absolute form of the path in the attribute via Any.RK; ARQ exposes the same
 * behaviour under another name.
 */
using System.IO;

namespace valritec
{
	// Returns the absolute path string for the path represented by the attribute.
	internal class ARl : Ank, gU
	{
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "()]' desc='Returns the absolute path for the specified path string.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The fully qualified location path.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    string result;
			// When Any.Rx(value) holds, the result is empty and Any.RK is never called.
			if (Any.Rx(value))
            {
                result = "";
            }
            else
            {
                result = Any.RK(value);
            }

			return result;
		}

		public ARl()
		{
	}
    }
    
	#region getfullname
	// Returns the absolute path string for the path represented by the attribute.
	internal class ARQ : ARl
	{
  	}
	#endregion
}
