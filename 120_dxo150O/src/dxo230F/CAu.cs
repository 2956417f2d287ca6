namespace dxo230F {
///<summary>
///Defines the RADIANS ( float_expression ) function which returns the angle in radians of the angle in degrees.
///</summary>
internal class CAu : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='RADIANS ( float_expression )' desc='Returns the angle in radians of the angle in degrees.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The degrees of the angle as a float expression.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>"; return info;
	}
	///<summary>
	///Invokes the function.
	///</summary>
	public override string Cp(string[] args) {
		double[] parsed;
		string result;
	 // Any arguments after the first are ignored.
	 bool flag = args.Length >= 1;
		 if (!flag) {
			 throw Cei.q("RADIANS", @"You must set one parameter.");
		 }
		 parsed = new double[1];
		 flag = dxo230F.CAP.v(args[0], parsed);
		 if (!flag) {
			 dxo230F.CAP.t("RADIANS", args[0]);
		 }
		 // For example, 180 gives Math.PI.
		 result = "" + dxo230F.CAP.D(parsed[0]);
		 return result;
	}
}
}
