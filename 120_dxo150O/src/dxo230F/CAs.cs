using System;

namespace dxo230F {
///<summary>
///Defines the LOWER(character_expression) function which returns the given string in lower case.
///</summary>
internal class CAs : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='LOWER ( character_expression )' desc='Returns the character expression with the uppercase character data converted to lowercase.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in lowercase.'/></rsb:info>"; return info;
	}
	///<summary>
	///Invokes the LOWER(character_expression) function.
	///</summary>
	public override string Cp(string[] args) {
		string result;
		bool flag = args.Length == 1;
		 if (!flag) {
			 throw Cei.q("lower", @"You must set one parameter.");
		 }
		 // A null argument yields a null result rather than an error.
		 flag = !(args[0] == null);
		 if (!flag) {
			 result = null;
		 } else {
			 // ToLower follows the casing rules of the current culture.
			 result = args[0].ToLower();
		 }
		 return result;
	}
}
}
