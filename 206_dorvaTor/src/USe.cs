/*
 * Compares the attribute date with a comparison date from args[0], or from Ung.l() when none is
 * given, and returns the result of CH through Uni.MT. args[1] is the input format for both dates.
 */
namespace dorvaTor 
{
using System;

internal class USe : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ Uni.fM(this) + 
			"([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		
		try {
			Ung compareDate = Ung.l();
			string format = null;
			// args[1] is read first so that Ung.H below and Uni.b both receive the same input
			// format.
			if (args != null && args.Length>1) {
				format = args[1];
			}

			if (args != null && args.Length>0 && !Uni.MB(args[0])) {
				compareDate = Ung.H(args[0], format);
			}	

			Ung dBinValue = Uni.b(value, Ung.l(), format);
			
			// compareDate calls CH with the converted attribute date as its argument. Any
			// exception from conversion or comparison is rewrapped by the catch below.
			return Uni.MT(compareDate.CH(dBinValue));
		} catch (System.Exception e) {
			throw new UgQ(Uni.fM(this), Uni.lP(e));
		}
	}
}
}
