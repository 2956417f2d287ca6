using System;

namespace dxo230F {
///<summary>
///Defines the LOG ( float_expression [ , base ] ) function which returns the logarithm of the specified float expression, natural unless a base is given.
///</summary>
internal class CAQ : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='LOG ( float_expression [, base ] )' desc='Returns the natural logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='base' desc='The optional integer argument that sets the base for the logarithm.'/><output desc='The natural logarithm.' xs:type='double'/></rsb:info>"; return info;
	}
	///<summary>
	///Invokes the LOG ( float_expression [ , base ] ) function.
	///</summary>
	public override string Cp(string[] args) {
		double[] parsed;
		double number;
		double logBase;
		string result;
		bool flag = args.Length >= 1;
		 if (!flag) {
			 throw Cei.q("LOG", @"At least one parameter is required.");
		 }
		 parsed = new double[1];
		 flag = dxo230F.CAP.v(args[0], parsed);
		 if (!flag) {
			 dxo230F.CAP.t("LOG", args[0]);
		 }
		 number = parsed[0];
		 // The base defaults to e, so a single argument gives the natural logarithm.
		 logBase = 2.718281828459045;
		 flag = args.Length <= 1;
		 if (!flag) {
			 // The same one-slot array is reused for the base; number was copied out above, so it
			 // is not overwritten.
			 flag = dxo230F.CAP.v(args[1], parsed);
			 if (!flag) {
				 dxo230F.CAP.t("LOG", args[1]);
			 }
			 logBase = parsed[0];
		 }
		 // Change of base: ln(x) / ln(base). For example, LOG(8, 2) gives 2.0794 / 0.6931 = 3.
		 result = "" + (Math.Log(number) / Math.Log(logBase));
		 return result;
	}
}
}
