/*
 * Defines an error type that hands its numeric code and message unchanged to AoL.
 */
namespace dlo150H {
	internal class CodedError:AoL {
		public CodedError(int code,string message):base(code,message) {}
	}
}
