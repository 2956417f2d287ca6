using System;

namespace dxo230F {
///<summary>
///This function returns a string of size X containing spaces.
///</summary>
internal class CwA : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='SPACE(repeatcount)' desc='Returns the string that consists of repeated spaces.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='repeatcount' desc='The number of spaces.' required='true' /><output desc='The string of spaces.'/></rsb:info>"; return info;
	}
	///<summary>
	///Executes the function.
	///</summary>
	public override string Cp(string[] args) {
		int count;
		string spaces, result;
	 bool flag = args.Length == 1;
		 if (!flag) {
			 throw Cei.q(dxo230F.AQ.pz(this), @"You must set one parameter.");
		 }
		 // A null argument gives an empty string, not null.
		 flag = !(args[0] == null);
		 if (!flag) {
			 result = "";
		 }
		 else {
			 // Unparsable text leaves the count at 0, so the result is an empty string.
			 count = 0;
		 try {
			 count = int.Parse(args[0]);
		 }
		 catch (Exception) {
		 }
		 spaces = "";
		 // Zero or a negative count gives an empty string. For example, 3 gives three spaces.
		 while (count > 0) {
			 spaces = spaces + ' ';
			 count --;
		 }
		 result = spaces;
		 }
			 return result;
	}
}
}
