/*
 * Holds a cancel request in a volatile flag, so writes from one thread are visible to others.
 */
namespace App.Interop
{
  internal class CancellationFlag
  {
    private volatile bool cancelled = false;

    public void Cancel() {
      cancelled = true;
    }

    public CancellationFlag() {
    }
  }
}
