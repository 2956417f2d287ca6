/*
 * Implements CONTAINS as an RSB formatter. Mr requires exactly two arguments and passes them,
 * together with the strings to return, to one shared JLr instance.
 */
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMT : DMq, MelmeTro.RSBFormatter
	{
        private static JLr y = new JLr();
 

		public string Info()
		{
			string info = "<rsb:info title='CONTAINS(expressionToSearch, expressionToFind)' desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req='true'/><input name='expressionToFind' desc='The character expression to find.' req='true'/><output desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.' xs:type='int'/></rsb:info>";
			return info;
		}



		public override string Mr(string[] cnt)
		{
			if (cnt.Length != 2) {
				throw DuB.c(LA.hn(this), "Two parameters are required.");
			}

			// The search text, the find text and the literals "1" and "0" go to JLr.Format in that
			// order; Info documents 1 as found and 0 as not found.
			var tmp = y.Format(cnt[0], cnt[1], "1", "0");
			return tmp;
		}
	}
	
}
