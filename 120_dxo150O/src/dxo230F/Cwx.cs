namespace dxo230F {
///<summary>
///The RTRIM(character_expression) function removes all trailing blanks from the specified character string passed as parameter and returns the new string.
///</summary>
internal class Cwx : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='RTRIM(character_expression)' desc='Returns the character expression after it removes trailing blanks.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with no trailing blanks.'/></rsb:info>"; return info;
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
		 // is reused across calls.
		 result = trimFormatter.sW(args[0]);
		 return result;
	}
	     static readonly dxo230F.kMM trimFormatter = new dxo230F.kMM();
}
}
