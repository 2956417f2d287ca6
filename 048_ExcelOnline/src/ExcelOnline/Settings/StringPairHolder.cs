/*
 * Sealed ConnectorException subclass that adds no members of its own.
 */
namespace ExcelOnline.Settings {
	internal sealed class StringPairHolder : global::ExcelOnline.Settings.ConnectorException {
		/// <summary>
		/// Passes both strings, in the same order, to the base constructor.
		/// </summary>
		public StringPairHolder (string params0, string params1) : base (params0, params1)
		{}
	}
}
