using System;

namespace dxo230F {
///<summary>
///The SOUNDEX function returns a four-character (SOUNDEX) code, based on how the string sounds when spoken.
///</summary>
internal class Cwe : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='SOUNDEX(character_expression)' desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The alphanumeric expression of character data.' req=true /><output desc='The four-character Soundex code.'/></rsb:info>"; return info;
	}
	///<summary>
	///Executes the function.
	///</summary>
	public override string Cp(string[] args) {
		string code;
		int index;
		char current;
		string result;
		bool flag = args.Length == 1;
		 if (!flag) {
			 throw Cei.q(dxo230F.AQ.pz(this), @"You must set one parameter.");
		 }
		 flag = !(args[0] == null);
		 if (!flag) {
			 // Null and empty input both give "0000".
			 result = "0000";
		 }
		 else {
			 flag = args[0] == null || args[0].Length != 0;
		 if (!flag) {
			 result = "0000";
		 }
		 else {
			 args[0] = args[0].ToUpper();
		 // The first character is kept as it is after upper-casing, even when it is not a letter.
		 code = "" + args[0][0];
		 string prev = "";
		 for (index = 0; index < args[0].Length; index++) {
			 // Scanning stops once the code reaches four characters.
			 flag = code.Length < 4;
			 if (!flag) {
				 break;
			 }
			 current = args[0][index];
			 int len = code.Length;
		 // Vowels, H, W, Y and non-letters add nothing, neighbouring equal digits are merged (H
		 // and W do not separate them) and the first letter's own digit is dropped. For example,
		 // ROBERT gives R163.
		 switch (current) {
		 case 'B':
		 case 'F':
		 case 'P':
		 case 'V': {
		 code = code + '1';
			 break;
		 }
		 case 'C':
		 case 'G':
		 case 'J':
		 case 'K':
		 case 'Q':
		 case 'S':
		 case 'X':
		 case 'Z': {
		 code = code + '2';
			 break;
		 }
		 case 'D':
		 case 'T': {
		 // Adding the int 3 to a string appends the digit "3", the same as the '1' and '2'
		 // characters.
		 code = code + 3;
			 break;
		 }
		 case 'L': {
		 code = code + 4;
			 break;
		 }
		 case 'M':
		 case 'N': {
		 code = code + 5;
			 break;
		 }
		 case 'R': {
		 code = code + 6;
			 break;
		 }
		 }
			 string digit = code.Substring(len);
			 if (digit.Length > 0 && (index == 0 || digit == prev)) {
				 code = code.Substring(0, len);
			 }
			 if (current != 'H' && current != 'W') {
				 prev = digit;
			 }
		 }
		 // Short codes are padded with zeros. For example, LEE gives L000.
		 while (code.Length < 4) {
			 code = code + '0';
			 }
			 result = code;
		 }
		 }
			 return result;
	}
}
}
