using System;

namespace dxo230F {
///<summary>
///Defines the RIGHT ( character_expression, integer_expression ) function which returns the last X number of characters from a string.
///</summary>
internal class CwC : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='RIGHT ( character_expression , integer_expression )' desc='Returns the right part of the string with the specified number of characters.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><input name='integer_expression' desc='The positive integer that specifies how many characters of the character expression will be returned.' required='true' /><output desc='The substring.'/></rsb:info>"; return info;
	}
	///<summary>
	///Executes the function.
	///</summary>
	public override string Cp(string[] args) {
		string text;
		int count;
		string result;
	 bool flag = args.Length == 2;
		 if (!flag) {
			 throw Cei.q("right", @"You must set two parameters.");
		 }
		 flag = !(args[0] == null);
		 if (!flag) {
			 result = null;
		 }
		 else {
			 text = args[0];
			 // The -1 starting value makes an unparsable count throw the same error as a negative
			 // one.
			 count = -1;
			 try {
				 count = int.Parse(args[1]);
			 }
			 catch (Exception) {
			 }
			 flag = count >= 0;
			 if (!flag) {
				 throw Cei.q("right", @"You must provide a positive number for the characters to count.");
			 }
			 // Math.Max clamps the start, so a count longer than the text returns the whole text.
			 // For example, ("hello", 3) starts at 2 and gives "llo".
			 result = kkx.M(text, Math.Max(0, text.Length - count), text.Length);
		 }
		 return result;
	}
}
}
