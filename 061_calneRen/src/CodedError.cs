/*
 * A sealed class whose only constructor passes an integer code and message to its base
 * constructor.
 */
namespace calneRen {
	using System.Management;
	using System.Security.Cryptography;
	using System.ServiceProcess;
	using xg85B;

	internal sealed class CodedError : OU {

		public CodedError(int code, string message) : base(code, message) {
		}
	}
}
