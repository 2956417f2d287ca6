/*
 * Two pointer-sized values, First then Second, in sequential layout.
 */
namespace BigQueryConnector
{
    internal struct NativePointerPair
    {
        public nint First;
        public nint Second;
    }
}
