using System;

namespace dxo230F {
///<summary>
///Defines the LOG10 ( float_expression ) function which returns the base-10 logarithm of the specified float expression.
///</summary>
internal class CAH : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='LOG10 ( float_expression )' desc='Returns the base-10 logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The base 10 logarithm of the specified float expression.' xs:type='double'/></rsb:info>"; return info;
	}
	///<summary>
	///Invokes the LOG10 ( float_expression ) function.
	///</summary>
	public override string Cp(string[] args) {
		double[] parsed;
		string result;
		bool flag = args.Length >= 1;
		 if (!flag) {
			 throw Cei.q("LOG10", @"You must set one parameter.");
		 }
		 parsed = new double[1];
		 // On a parse failure CAP.t always throws, so the code below never runs with an unparsed
		 // value.
		 flag = dxo230F.CAP.v(args[0], parsed);
		 if (!flag) {
			 dxo230F.CAP.t("LOG10", args[0]);
		 }
		 // Math.Log10 gives NaN for negatives and negative infinity for zero, and these come back
		 // as text rather than as errors.
		 result = "" + Math.Log10(parsed[0]);
		 return result;
	}
}
}
