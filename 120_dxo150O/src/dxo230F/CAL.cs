using System;

namespace dxo230F {
///<summary>
///Defines the NCHAR(integer_expression) function which returns the character with the specified Unicode character code.
///</summary>
internal class CAL : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='NCHAR(integer_expression)' desc='Returns the Unicode character with the specified integer code as defined by the Unicode standard.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255. ' req=true/><output desc='The Unicode character corresponding to the specified integer code.'/></rsb:info>"; return info;
	}
	///<summary>
	///Executes the function.
	///</summary>
	public override string Cp(string[] args) {
		int code;
		string result;
		bool flag = args.Length == 1;
		 if (!flag) {
			 throw Cei.q(dxo230F.AQ.pz(this), @"You must set one parameter.");
		 }
		 flag = !(args[0] == null);
		 if (!flag) {
			 // A null argument gives a one-character string holding NUL, not null.
			 result = "" + (char)0;
		 }
		 else {
			 // The -1 starting value makes unparsable text fall outside the range below, so it
			 // gives null.
			 code = -1;
		 try {
			 code = int.Parse(args[0]);
		 }
		 catch (Exception) {
		 }
		 // Any UTF-16 code unit from 0 to 65535 is accepted, which is wider than the 0 to 255
		 // stated in the info text.
		 flag = code >= 0 && code <= 0xFFFF;
		 if (!flag) {
			 result = null;
		 }
		 else {
			 result = "" + (char)code;
		 }
		 }
		 return result;
	}
}
}
