namespace dxo230F {
///<summary>
///Defines the RAND ( [ integer_seed ] ) function which returns the random number with the given seed.
///</summary>
internal class CAG : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='RAND ( [ integer_seed ] )' desc='Returns a pseudorandom float value from 0 through 1, exclusive.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='seed' desc='The optional integer expression that specifies the seed value. If seed is not specified, a seed value at random will be assigned.' /><output desc='The random number generated.' xs:type='double'/></rsb:info>"; return info;
	}
	///<summary>
	///Invokes the RAND ( [ integer_seed ] ) function.
	///</summary>
	public override string Cp(string[] args) {
		int[] seed;
		string result;
		 // With no argument the value is unseeded. With a seed, the same seed returns the same
		 // value on every call.
		 bool flag = !(args.Length == 0);
		 if (!flag) {
			 result = "" + dxo230F.CAP.x();
		 }
		 else {
			 seed = new int[1];
		 // The seed must parse as an int; otherwise CAP.q throws.
		 flag = dxo230F.CAP.y(args[0], seed);
		 if (!flag) {
			 dxo230F.CAP.q("RAND", args[0]);
		 }
		 result = "" + dxo230F.CAP.v((long)seed[0]);
		 }
		 return result;
	}
}
}
