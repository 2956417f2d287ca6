using System;

namespace XmlDataProvider {
	/// <summary>
	/// An error met while reading or writing the data source.
	/// </summary>
	internal class ConnectorException : Exception {
		public ConnectorException(string message) : base(message) {
		}
		public ConnectorException(Exception inner) : base(inner.Message, inner) {
		}
	}
}
