namespace dxo230F {
///<summary>
///Defines the SIGN ( numeric_expression ) function which returns the sign of the given expression (1, 0, -1).
///</summary>
internal class CwN : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='SIGN ( numeric_expression )' desc='Returns the positive sign (1), 0, or negative sign (-1) of the specified expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate data type except for the bit data type.' required='true' /><output desc='The positive sign (1) , 0, or negative sign (-1).' xs:type='int'/></rsb:info>"; return info;
	}
	///<summary>
	///Invokes the function.
	///</summary>
	public override string Cp(string[] args) {
		double[] val;
		string result;
	 bool flag = args.Length == 1;
		 if (!flag) {
			 throw Cei.q("SIGN", @"You must set one parameter.");
		 }
		 val = new double[1];
		 // An unparsable value throws through CAP.t.
		 flag = dxo230F.CAP.v(args[0], val);
		 if (!flag) {
			 dxo230F.CAP.t("SIGN", args[0]);
		 }
		 // -0 compares equal to 0, so it also gives "0".
		 flag = !(val[0] == 0);
		 if (!flag) {
			 result = "0";
		 }
		 else {
			 flag = !(val[0] < 0);
		 if (!flag) {
			 result = "-1";
		 }
		 else {
			 result = "1";
		 }
		 }
		 return result;
	}
}
}
