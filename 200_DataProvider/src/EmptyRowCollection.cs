/*
 * A DescriptorList of ConnectionDescriptor that starts from an empty array; every pair compares
 * equal, every key is null, and GetRows returns p.B().
 */
namespace DataProvider {
	internal class EmptyRowCollection : DescriptorList<ConnectionDescriptor> {
		public EmptyRowCollection() : base(new ConnectionDescriptor[0]) {
		}
		public ConnectionDescriptor[] GetRows() {
			ConnectionDescriptor[] result = p.B();
			return result;
		}
		public override int Compare(ConnectionDescriptor first, ConnectionDescriptor second) {
			int result = 0;
			return result;
		}
		protected internal override string GetKey(ConnectionDescriptor item) {
			string result = null;
			return result;
		}
	}
}
