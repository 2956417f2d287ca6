using System;

namespace dxo230F {
///<summary>
///Defines the SIN ( float_expression ) function which returns the trigonometric sine of the specified angle.
///</summary>
internal class Cwj : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' /><output desc='The trigonometric sine.' xs:type='double'/></rsb:info>"; return info;
	}
	///<summary>
	///Invokes the SIN ( float_expression ) function.
	///</summary>
	public override string Cp(string[] args) {
		double[] parsed;
		string result;
	 // Exactly one argument is allowed.
	 bool flag = args.Length == 1;
		 if (!flag) {
			 throw Cei.q("SIN", @"You must set one parameter.");
		 }
		 parsed = new double[1];
		 flag = dxo230F.CAP.v(args[0], parsed);
		 if (!flag) {
			 dxo230F.CAP.t("SIN", args[0]);
		 }
		 // The input is taken in radians; use RADIANS first to convert degrees.
		 result = "" + (Math.Sin(parsed[0]));
		 return result;
	}
}
}
