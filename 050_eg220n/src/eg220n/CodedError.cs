/*
 * Defines a sealed error type whose constructor hands its integer code and message straight to the
 * base constructor.
 */
using System.Security.Cryptography;
using System.Net.Sockets;

namespace eg220n {
	internal sealed class CodedError : um {
		public CodedError(int code, string message) : base(code, message) { }
	}
}
