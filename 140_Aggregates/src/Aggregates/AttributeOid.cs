/*
 * Derives from Asn1ObjectId and adds nothing beyond an empty constructor.
 */
namespace Aggregates{
	internal sealed class AttributeOid : Asn1ObjectId{
		public AttributeOid () {
		}
	}
}
