namespace dxo230F {
///<summary>
///Defines the REVERSE ( ) function which reverses the provided string.
///</summary>
internal class Cwv : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='REVERSE ( string_expression )' desc='Returns the reverse order of the string expression.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='string_expression' desc='The string.' required='true' /><output desc='The reversed string.'/></rsb:info>"; return info;
	}
	///<summary>
	///Executes the function.
	///</summary>
	public override string Cp(string[] args) {
		dxo230F.kke builder;
		string result;
		bool flag = args.Length == 1;
		 if (!flag) {
			 throw Cei.q("reverse", @"You must set one parameter.");
		 }
		 // A null argument gives null.
		 flag = !(args[0] == null);
		 if (!flag) {
			 result = null;
		 }
		 else {
			 // The builder starts with the input text, and r() reverses it before it is converted
			 // back to text.
			 builder = new dxo230F.kke(args[0]);
			 result = builder.r().ToString();
		 }
		 return result;
	}
}
}
