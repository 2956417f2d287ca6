using System;

namespace XmlDataProvider {
	/// <summary>
	/// An error of one operation, named by the operation that raised it.
	/// </summary>
	internal class ProviderException : Exception {
		public readonly string Operation;
		public ProviderException(string operation, string message) : base(operation + ": " + message) {
			Operation = operation;
		}
	}
}
