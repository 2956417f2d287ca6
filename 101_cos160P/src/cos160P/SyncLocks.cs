/*
 * Holds a single private static object, created once with the class.
 */
namespace cos160P
{
    class SyncLocks
    {
        private static object syncRoot = new object();
    }
}
