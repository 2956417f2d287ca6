/*
 * A marker object; Run pages scans only when one is stored under "isscan".
 */
namespace dds200F {
	class DynamoScanMarker : cg {
		public void ur() {
		}
	}
}
