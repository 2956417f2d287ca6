/*
 * Holds a one-way stop signal; volatile so other threads see Stop.
 */
namespace esp220t
{
internal class StopFlag
{
  public void Stop ()
  {
    this.stopped = true;
    return;
  }

  public StopFlag ()
  {
    return;
  }

  private volatile bool stopped = false;
}
}
