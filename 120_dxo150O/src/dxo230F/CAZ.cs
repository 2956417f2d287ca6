namespace dxo230F {
///<summary>
///Replaces all occurrences of a string with another string.
///</summary>
internal class CAZ : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='REPLACE(string_expression, string_pattern, string_replacement)' desc='Replaces all occurrences of a string with another string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='string_expression' desc='The string expression to be searched. Can be a character or binary data type.' req='true' /><input name='string_pattern' desc='The substring to be found. Cannot be an empty string.' req='true'/><input name='string_replacement' desc='The replacement string.' req='true'/><output desc='The new string.'/></rsb:info>"; return info;
	}
	///<summary>
	///Executes the function.
	///</summary>
	public override string Cp(string[] args) {
	 string result;
		 // This also rejects a null argument array before anything is indexed.
		 bool flag = args != null && args.Length == 3;
		 if (!flag) {
			 throw Cei.q(dxo230F.AQ.pz(this), @"You must set three parameters.");
		 }
		 // If any of the three arguments is null, the result is null.
		 flag = args[0] != null && args[1] != null && args[2] != null;
		 if (!flag) {
			 result = null;
		 }
		 else {
			 // The matching and replacing are done by the shared formatter instance.
			 result = replaceFormatter.sW(args[0], args[1], args[2]);
		 }
		 return result;
	}
	     static readonly dxo230F.kwx replaceFormatter = new dxo230F.kwx();
}
}
