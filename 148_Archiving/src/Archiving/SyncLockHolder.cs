/*
 * Holds one static object shared by all instances; the constructor does nothing.
 */
namespace Archiving
{
  internal class SyncLockHolder
  {
    private static object syncRoot = new object();

    public SyncLockHolder() { }
  }
}
