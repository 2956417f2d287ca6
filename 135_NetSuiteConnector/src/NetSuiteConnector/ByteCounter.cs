/*
 * One link in a chain of byte totals; AsnParser adds each read to every link via Next.
 */
namespace NetSuiteConnector {
    internal sealed class ByteCounter {
		public long ByteTotal;

		public ByteCounter Next = null;

		public ByteCounter Previous = null;
	}
}
