/*
 * Returns the byte length of the file named by the attribute, or empty text when Any.Rx(value)
 * holds.
 */
using System.IO;

namespace valritec
{
	// Returns the size of the file represented by the attribute.
	internal class ARp : Ank, gU
	{

		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "()]' desc='Returns the file size from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The size of the file.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    FileInfo file;
		    string result;
            if (Any.Rx(value))
            {
                result = "";
            }
            else
            {
                file = new FileInfo(value);
                // A missing file makes FileInfo.Length throw, and that exception leaves Jh;
                // string.Concat renders the long as decimal text.
                result = string.Concat(file.Length);
            }
			
				return result;
		}

		public ARp()
		{
	}
    }

}
