/*
 * Derives from Asn1ObjectId and adds nothing beyond an empty constructor.
 */
namespace Aggregates{
	internal sealed class ExtensionOid : Asn1ObjectId{
		public ExtensionOid () {
		}

	}
}
