/*
 * wc subclass whose rC returns a new scm on each call.
 */
namespace pelnoFen
{
  internal sealed class sEv : wc
  {
    // Methods

    public override ws rC()
    {
      ws service = new scm();
      return service;
    }


    public sEv()
    {
    }
  }
}
