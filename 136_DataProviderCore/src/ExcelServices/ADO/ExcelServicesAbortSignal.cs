/*
 * Holds a volatile flag so that an Abort on any thread is seen by the others.
 */
namespace ExcelServices.ADO
{
  internal class ExcelServicesAbortSignal
  {
    private volatile bool aborted = false;

    public void Abort()
    {
      aborted = true;
    }
  }
}
