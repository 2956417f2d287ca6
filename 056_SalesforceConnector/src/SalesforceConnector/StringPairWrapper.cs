namespace SalesforceConnector {
	internal class StringPairWrapper : ConfigurationError {
		/// <summary>
		/// Hands both strings unchanged, in the same order, to the base constructor.
		/// </summary>
		public StringPairWrapper(string first, string second) : base(first, second) {
		}
	}
}
