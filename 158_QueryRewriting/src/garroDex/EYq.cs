/*
 * Holds a volatile flag that o() sets to true, visible to other threads without locking.
 */
namespace garroDex
{

  internal class EYq
  {
    private volatile bool signaled = false;

    public void o()
    {
      signaled = true;
    }
  }
}
