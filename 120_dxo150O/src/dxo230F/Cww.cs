using System;

namespace dxo230F {
///<summary>
///Defines  the SQRT ( float_expression ) function which returns the square root of the given number.
///</summary>
internal class Cww : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='SQRT ( float_expression )' desc='Returns the square root of the specified float value.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square root of the specified float expression.' xs:type='double'/></rsb:info>"; return info;
	}
	///<summary>
	///Executes the function.
	///</summary>
	public override string Cp(string[] args) {
		double[] parsed;
		string result;
		// Any arguments after the first are ignored.
		bool flag = args.Length >= 1;
		 if (!flag) {
			 throw Cei.q("SQRT", @"You must set one parameter.");
		 }
		 parsed = new double[1];
		 flag = dxo230F.CAP.v(args[0], parsed);
		 if (!flag) {
			 dxo230F.CAP.t("SQRT", args[0]);
		 }
		 // A negative input gives NaN, which is returned as text rather than as an error.
		 result = "" + Math.Sqrt(parsed[0]);
		 return result;
	}
}
}
