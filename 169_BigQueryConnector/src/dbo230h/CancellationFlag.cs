/*
 * Holds a volatile flag that Cancel sets to true, visible across threads.
 */
namespace dbo230h {
  internal class CancellationFlag {
    private volatile bool cancelled = false;

    public void Cancel() {
      cancelled = true;
    }
  }
}
