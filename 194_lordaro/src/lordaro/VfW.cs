/*
 * Holds one drive-type string so that it can be cached in the connection's store; XD does nothing.
 */
using lordaro;
 
namespace lordaro
{
  internal sealed class VfW : Jp
  {
    private string U;

    public VfW(string driveType)
    {
      this.U = driveType;
    }

    public string O()
    {
      return this.U;
    }

    public void XD()
    {
    }
  }
}
