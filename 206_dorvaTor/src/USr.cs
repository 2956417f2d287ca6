/*
 * Converts the attribute value to an Ung through Uni.b, with an optional format in args[0], and
 * returns t() through Uni.MT.
 */
namespace dorvaTor 
{
using System;

internal class USr : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"([inputformat])]' desc='Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the year.' /></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		
		// Any failure is rethrown as a UgQ that carries the Uni.fM name and the text from Uni.lP.
		try {
			string format = null;
			if (args != null && args.Length>0) {
				format = args[0];
			}
		
			Ung dBinValue = Uni.b(value, Ung.l(), format);
			
			return Uni.MT(dBinValue.t());
		} catch (System.Exception e) {
			throw new UgQ(Uni.fM(this), Uni.lP(e));
		}
	}
}
}
