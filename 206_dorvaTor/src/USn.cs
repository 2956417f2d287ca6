/*
 * Converts the attribute value to an Ung through Uni.b, with an optional format in args[0], and
 * returns c() through Uni.MT.
 */
namespace dorvaTor 
{
using System;

internal class USn : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"([inputformat])]' desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the month.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		
		// Any failure, whether from conversion or formatting, is rethrown as a UgQ that carries
		// the Uni.fM name and the text from Uni.lP.
		try {
			string format = null;
			if (args != null && args.Length>0) {
				format = args[0];
			}
			
			Ung dBinValue = Uni.b(value, Ung.l(), format);
			
			return Uni.MT(dBinValue.c());
		} catch (System.Exception e) {
			throw new UgQ(Uni.fM(this), Uni.lP(e));
		}
	}
}
}
