using System;

namespace dxo230F {
///<summary>
///The LTRIM(character_expression) function removes all leading blanks from the specified character string passed as parameter and returns the new string.
///</summary>
internal class CAd : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='LTRIM(character_expression)' desc='Returns the character expression with leading blanks removed.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading blanks removed.'/></rsb:info>"; return info;
	}
	///<summary>
	///Executes the function.
	///</summary>
	public override string Cp(string[] args) {
		string result;
		bool flag = args.Length == 1;
		 if (!flag) {
			 // Exactly one argument is allowed; the error names the function through AQ.pz.
			 throw Cei.q(dxo230F.AQ.pz(this), @"You must set one parameter.");
		 }
		 // Null handling and which characters are stripped are left to the shared formatter, which
		 // is built once and reused by every call.
		 result = trimFormatter.sW(args[0]);
		 return result;
	}
	     static readonly dxo230F.kMQ trimFormatter = new dxo230F.kMQ();
}
}
