/*
 * Repeats a string. Cp needs exactly two arguments, parses the second as the repeat count and
 * returns the first argument concatenated that many times; ROUND uses it to build its run of zero
 * format digits.
 */
using System;

namespace dxo230F {
///<summary>
///This function repeats the provided parameter X amount of times.
///</summary>
internal class Cwt : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='REPLICATE ( string_expression ,integer_expression ) ' desc='Repeats the string value the specified number of times.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='string_expression' desc='The string to replicate.' req='true' /><input name='integer_expression' desc='The repeat count.' req='true' /><output desc='The replicated string.'/></rsb:info>"; return info;
	}
	///<summary>
	///Executes the function.
	///</summary>
	public override string Cp(string[] args) {
		int count;
		dxo230F.kke builder;
		string text, result;
	 bool flag = args.Length == 2;
		 if (!flag) {
			 throw Cei.q(dxo230F.AQ.pz(this), @"You must set two parameters.");
		 }
		 // A null string gives "" before the count is read, so in that case the count is never
		 // checked.
		 flag = !(args[0] == null);
		 if (!flag) {
			 result = "";
		 }
		 else {
			 count = 0;
		 try {
			 count = int.Parse(args[1]);
		 }
		 catch (Exception) {
			 // A missing or non-integer count throws rather than falling back to a default.
			 throw Cei.q("replicate", @"You must provide a positive number for the repeat count.");
		 }
		 // A count of zero or less gives null, not ""; REPLICATE("ab", 3) gives "ababab".
		 flag = count >= 1;
		 if (!flag) {
			 result = null;
		 }
		 else {
			 builder = new dxo230F.kke();
			 text = args[0];
		 while (count > 0) {
			 builder.TV(text);
			 count --;
		 }
		 result = builder.ToString();
		 }
		 }
			 return result;
	}
}
}
