/*
 * Declares TextPair, a ProviderException subtype whose constructor passes its two strings, in
 * order, to the base constructor.
 */
#pragma warning disable
using System.Data.Common;

namespace XmlDataProvider {
	internal class TextPair : ProviderException {
		public TextPair(string first, string second) : base(first, second) {
		}
	}
}
