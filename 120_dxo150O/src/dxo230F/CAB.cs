using System;

namespace dxo230F {
///<summary>
///Defines the POWER ( float_expression, y ) function which raises the float expression to the power provided.
///</summary>
internal class CAB : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='POWER ( float_expression , y )' desc='Returns the value of the specified expression raised to the specified power.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='y' desc='The power to raise float_expression to.' required='true' /><output desc='The value of the specified expression raised to the specified power.' xs:type='double'/></rsb:info>"; return info;
	}
	///<summary>
	///Invokes the function.
	///</summary>
	public override string Cp(string[] args) {
		double[] parsed;
		double number;
		double exponent;
		string result;
	 bool flag = args.Length == 2;
		 if (!flag) {
			 throw Cei.q("POWER", @"Two parameters are required.");
		 }
		 parsed = new double[1];
		 // One array is reused; number is copied out before the exponent overwrites it.
		 flag = dxo230F.CAP.v(args[0], parsed);
		 if (!flag) {
			 dxo230F.CAP.t("POWER", args[0]);
		 }
		 number = parsed[0];
		 flag = dxo230F.CAP.v(args[1], parsed);
		 if (!flag) {
			 dxo230F.CAP.t("POWER", args[1]);
		 }
		 exponent = parsed[0];
		 // Math.Pow gives NaN for a negative base with a fractional exponent, and that NaN is
		 // returned as text.
		 result = "" + Math.Pow(number, exponent);
		 return result;
	}
}
}
