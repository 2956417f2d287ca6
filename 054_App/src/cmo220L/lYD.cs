/*
 * Subclass of lYQ whose constructors only pass their arguments on to the base.
 */
namespace cmo220L {
	#pragma warning disable CS1591


	internal class lYD : lYQ {
		/// <summary>
		/// Passes the integer 0 to the base constructor.
		/// </summary>
		public lYD() : base(0) {
		}

		public lYD(int code, string message) : base(code, message) {
		}

		public lYD(string message) : base(message) {
		}
	}
}
