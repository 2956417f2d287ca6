/*
 * Implements SMALLDATETIMEFROMPARTS. Cp requires exactly five arguments and parses year, month,
 * day, hour and minute as integers. It passes them, with a seconds value of 0, to yQ, and the Qo
 * call with the pattern "yyyy-MM-dd HH:mm:ss" gives the returned string.
 */
using System;

namespace dxo230F {
///<summary>
///Returns the date converted from the inputs with a second value of 0.
///</summary>
internal class Cwy : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the specified date and time.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></rsb:info>"; return info;
	}
	///<summary>
	///Invokes the function.
	///</summary>
	public override string Cp(string[] args) {
		int year;
		int month;
		int day;
		int hour;
		int minute;
		string result;
	 // The count check runs before any parsing, so a wrong argument count never reaches the
	 // per-part errors.
	 bool flag = args.Length == 5;
		 if (!flag) {
			 throw Cei.q(dxo230F.AQ.pz(this), @"You must set five parameters.");
		 }
		 // Each part is parsed in its own try, in argument order, so the error names the first bad
		 // part; int.Parse throws on null, so a null part also reports as not valid.
		 try {
			 year = int.Parse(args[0]);
		 }
		 catch (Exception) {
			 throw Cei.q(dxo230F.AQ.pz(this), @"Year is not a valid value.");
		 }
		 try {
			 month = int.Parse(args[1]);
		 }
		 catch (Exception) {
			 throw Cei.q(dxo230F.AQ.pz(this), @"Month is not a valid value.");
		 }
		 try {
			 day = int.Parse(args[2]);
		 }
		 catch (Exception) {
			 throw Cei.q(dxo230F.AQ.pz(this), @"Day is not a valid value.");
		 }
		 try {
			 hour = int.Parse(args[3]);
		 }
		 catch (Exception) {
			 throw Cei.q(dxo230F.AQ.pz(this), @"Hour is not a valid value.");
		 }
		 try {
			 minute = int.Parse(args[4]);
		 }
		 catch (Exception) {
			 throw Cei.q(dxo230F.AQ.pz(this), @"Minutes is not a valid value.");
		 }
		 // The seconds argument is always 0, and no input can set it.
		 result =  new yQ(year, month, day, hour, minute, 0).Qo("yyyy-MM-dd HH:mm:ss");
		 return result;
	}
}
}
