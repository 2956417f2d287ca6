/*
 * Defines an error type whose three constructors each forward to an AoL base constructor.
 */
namespace dlo150H {
	internal class GeneralError:AoL {
		/// <summary>
		/// The parameterless form supplies code 0.
		/// </summary>
		public GeneralError():base(0) {}

		public GeneralError(int code,string message):base(code,message) {}

		public GeneralError(string message):base(message) {}
	}
}
