/*
 * Sets k to 160 in its constructor and otherwise inherits all behaviour from Asn1Element.
 */
namespace Aggregates{
	internal sealed class ExplicitTag0 : Asn1Element{
		public ExplicitTag0 () {
			k = 160;
		}
	}
}
