/*
 * Holds one static lock object; instances carry no state of their own.
 */
namespace QueryEngine
{
    internal class SyncRoots
    {
        private static object syncRoot = new object();

        public SyncRoots()
        {
        }
    }
}
