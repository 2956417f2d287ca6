/*
 * Holds one ReaderWriterLock per instance, assigned when the object is constructed.
 */
namespace dlo150H {
	internal class SystemProperties {
		private System.Threading.ReaderWriterLock propertyLock = new System.Threading.ReaderWriterLock();

		public SystemProperties() {
			propertyLock = new System.Threading.ReaderWriterLock();
		}
	}
}
