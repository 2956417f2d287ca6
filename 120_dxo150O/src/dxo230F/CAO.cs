using System;

namespace dxo230F {
///<summary>
///Defines the PI ( ) function which returns the constant value of pi.
///</summary>
internal class CAO : dxo230F.CyP, dxo230F.CyF {
	///<summary>
	///Returns the serialized FunctionInfo data of the function.
	///</summary>
	public string ob() {
		string info;
		 info = @"<rsb:info title='PI ( )' desc='Returns the constant value of pi.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><output desc='The constant value of pi.' xs:type='double'/></rsb:info>"; return info;
	}
	///<summary>
	///Invokes the function.
	///</summary>
	public override string Cp(string[] args) {
		string result;
	 // Any argument is rejected.
	 bool flag = args.Length == 0;
		 if (!flag) {
			 throw Cei.q("PI", @"No parameters are accepted.");
		 }
		 // Default double formatting is used, so the decimal separator follows the current
		 // culture.
		 result = "" + Math.PI;
		 return result;
	}
}
}
