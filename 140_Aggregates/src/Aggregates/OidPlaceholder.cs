/*
 * Derives from Asn1ObjectId and adds nothing beyond an empty constructor.
 */
namespace Aggregates{
	internal sealed class OidPlaceholder : Asn1ObjectId{
		public OidPlaceholder () {
		}
	}
}
