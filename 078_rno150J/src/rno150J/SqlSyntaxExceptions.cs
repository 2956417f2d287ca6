using System;


namespace rno150J {
	/// <summary>
	/// Absolutism of the syntax error.
	/// </summary>
	internal sealed class XZS : System.Exception {
		
		//////////////
		// fields

		private int code;
		
		public XZS(int code, string message) : base(message) {
			this.code = code;
		}
	}// class
	
	/// <summary>
	/// Absolutism to warn of reaching the process that is not implemented.
	/// </summary>
	internal sealed class XZZ : System.Exception {
		
		//////////////
		// fields

		private XSR sqlInfo;

		public XZZ(XSR sqlInfo) {
			this.sqlInfo = sqlInfo;
		}
		
		public XSR p() {
			return sqlInfo;
		}
	}// class

}
