/*
 * Sets k to 161 in its constructor and otherwise inherits all behaviour from Asn1Element.
 */
namespace Aggregates{
	internal sealed class ExplicitTag1 : Asn1Element{
		public ExplicitTag1 () {
			k = 161;
		}
	}
}
