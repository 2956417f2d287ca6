using System;

namespace dxo230F {
///<summary>
///Defines the MONTH ( date ) function which returns the integer that represents the month of the specified date.
///</summary>
internal class CAF : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='MONTH(date)' desc='Returns the integer that represents the month of the specified date.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that represents the month of the specified date.' xs:type='int'/></rsb:info>"; return info;
	}
	///<summary>
	///Executes the function.
	///</summary>
	public override string Cp(string[] args) {
		string result;
		bool flag = args.Length == 1;
		 if (!flag) {
			 // Exactly one argument is allowed.
			 throw Cei.q("MONTH", @"You must set one parameter.");
		 }
		 // Date parsing and the month extraction are done by the shared formatter, which is
		 // created once for all calls.
		 result = monthFormatter.sW(args[0]);
		 return result;
	}
	     static readonly dxo230F.kAQ monthFormatter = new dxo230F.kAQ();
}
}
