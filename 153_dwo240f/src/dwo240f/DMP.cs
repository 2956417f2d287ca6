/*
 * Implements CHARINDEX as an RSB formatter. Mr checks for two or three arguments and passes them
 * to one shared Jug instance. Jug produces the position text; Info documents -1 for not found.
 */
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class DMP : DMq, MelmeTro.RSBFormatter
	{
		
		/// <summary>
		/// This single static Jug instance is shared by every DMP object and call.
		/// </summary>
		private static Jug y = new Jug();

		public string Info()
		{
			string info = "<rsb:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></rsb:info>";
			return info;
		}



		public override string Mr(string[] cnt)
		{
			// Two arguments are the minimum (find and search) and three the maximum (adding
			// start_location); any other count throws before Jug is called.
			if (cnt.Length < 2) {
				throw DuB.c(LA.hn(this), "You must set at least two parameters.");
			}

			if (cnt.Length > 3) {
				throw DuB.c(LA.hn(this), "You can set at most three parameters.");
			}

			string tmp;
			if (cnt.Length == 2) {
				// Jug.Format gets the search string first and the string to find second, the
				// reverse of the SQL argument order. With three arguments, the start position is
				// passed on unparsed.
				tmp = y.Format(cnt[1], cnt[0]);
			} else {
				tmp = y.Format(cnt[1], cnt[0], cnt[2]);
			}

			return tmp;
		}

	}
	
}
