using System;

namespace dxo230F {
///<summary>
///Defines the ROUND ( numeric_expression , integer_length [ ,function ] ) function which returns the input value rounded to the specified precision.
///</summary>
internal class Cwk : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='ROUND ( numeric_expression , integer_length [ ,function ] )' desc='Returns the numeric value rounded to the specified length or precision.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of a numeric data type.' required='true' /><input name='length' desc='The precision to round the numeric expression to.' required='true' /><input name='function' desc='The optional type of operation to perform. When the function parameter is omitted or has a value of 0 (default), numeric_expression is rounded. When a value other than 0 is specified, numeric_expression is truncated.' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></rsb:info>"; return info;
	}
	///<summary>
	///Executes the function.
	///</summary>
	public override string Cp(string[] args) {
		int dotIndex;
		int decimals;
		double[] val;
		int[] length;
		bool truncate;
		int[] function;
		double rounded;
		string result;
	 // Two or three arguments are allowed.
	 bool flag = args.Length >= 2;
		 if (!flag) {
			 throw Cei.q("ROUND", @"You must set at least two parameters.");
		 }
		 flag = args.Length <= 3;
		 if (!flag) {
			 throw Cei.q("ROUND", @"You can set at most three parameters.");
		 }
		 // decimals counts the characters after '.' in the input text, so "2.500" gives 3. It sets
		 // both the first rounding and the number of digits printed.
		 if (args[0] == null) {
			 return null;
		 }
		 dotIndex = args[0].IndexOf('.');
		 decimals = 0;
		 flag = dotIndex <= -1;
		 if (!flag) {
			 decimals = args[0].Substring(dotIndex + 1).Length;
		 }
		 val = new double[1];
		 flag = dxo230F.CAP.v(args[0], val);
		 if (!flag) {
			 dxo230F.CAP.t("ROUND", args[0]);
		 }
		 length = new int[1];
		 flag = dxo230F.CAP.y(args[1], length);
		 if (!flag) {
			 dxo230F.CAP.q("ROUND", args[1]);
		 }
		 truncate = false;
		 function = new int[1];
		 flag = args.Length <= 2;
		 if (!flag) {
			 flag = dxo230F.CAP.y(args[2], function);
			 if (!flag) {
				 dxo230F.CAP.q("ROUND", args[2]);
			 }
			 flag = function[0] == 0;
			 if (!flag) {
				 truncate = true;
			 }
		 }
		 // The value is first snapped to the number of digits that were written, then rounded or
		 // truncated to length.
		 rounded = dxo230F.CAP.O(decimals, val[0]);
		 flag = !truncate;
		 if (!flag) {
			 // A nonzero function argument truncates toward zero.
			 rounded = dxo230F.CAP.D(length[0], rounded);
		 }
		 else {
			 rounded = dxo230F.CAP.O(length[0], rounded);
		 }
		 // "0" always prints the integer digit, so 0.5 gives "0.5" and not ".5".
		 string fmt = "0";
		 flag = decimals <= 0;
		 if (!flag) {
			 // For example, ROUND("2.345", 1) rounds to 2.3, the format "0.000" comes from
			 // REPLICATE("0", 3), and the result is "2.300".
			 fmt = fmt + "." + new Cwt().Cp(new string[] { "0", decimals + "" });
		 }
		 result = rounded.ToString(fmt);
		 return result;
	}
}
}
