/*
 * Holds a volatile flag that Stop sets, so other threads see the write.
 */
namespace fn230e
{
  internal class StopFlag
  {
    public void Stop
    (
    )
    {
      stopped = true;

      return;
    }



    private volatile bool stopped = false;
  }
}
