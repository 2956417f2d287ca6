/*
 * Implements DATEFROMPARTS as an RSB formatter. Mr parses year, month and day as integers, builds
 * an Af from them and returns the text from its gX method.
 */
using System;
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	internal class Dus : DMq, MelmeTro.RSBFormatter
	{

		public string Info()
		{
			string info = "<rsb:info title='DATEFROMPARTS(integer_year, integer_month, integer_day)' desc='Returns the datetime value for the specified year, month, and day.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><output desc='The datetime expression for the specified year, month, and day.' xs:type='datetime'/></rsb:info>";
			return info;
		}





		public override string Mr(string[] cnt)
		{
			// Exactly three arguments are required, in year, month, day order.
			if (cnt.Length != 3) {
				throw DuB.c(LA.hn(this), "You must set three parameters.");
			}

			int jar;
			try {
				// Each part is parsed on its own, so the error names the first part that fails.
				// Any int.Parse exception, including one for null, is replaced by that message.
				jar = int.Parse(cnt[0]);
			} catch (System.Exception) {
				throw DuB.c(LA.hn(this), "Year is not a valid value.");
			}


			int foo;
			try {
				foo = int.Parse(cnt[1]);
			} catch (System.Exception) {
				throw DuB.c(LA.hn(this), "Month is not a valid value.");
			}

			int cat;
			try {
				cat = int.Parse(cnt[2]);
			} catch (System.Exception) {
				throw DuB.c(LA.hn(this), "Day is not a valid value.");
			}

			// No range checks are made here; the three ints go straight to the Af constructor, and
			// whatever it does with an invalid month or day applies.
			var tmp0 = new Af(jar, foo, cat);
			var frmttedDt = tmp0.gX(); 
			return frmttedDt;
		}

	}
	
}
