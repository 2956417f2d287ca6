using System;

namespace dlo150H {
    /// <summary>
	/// Exception with causes.
	/// </summary>
	/// <remarks>
	/// This class provides Exception with causes.
	/// </remarks>
	internal class CausedException : AqH {
		/// <summary>
		/// Creates new instance with the given message.
		/// </summary>
		/// <param name="message">
		/// Reason message.
		/// </param>
		public CausedException(string message) : base("", message) {}

		/// <summary>
		/// Creates new instance of AqH which has parent exception.
		/// </summary>
		/// <param name="cause"> the cause.</param>
		public CausedException(Exception cause) : base("", cause.Message, cause) {}
	}
}
