/*
 * Subclass of WQR that declares no members of its own.
 */
namespace ruo200u
{
  internal sealed class YEp : WQR
  {
    public YEp() :

      base()
    {
    }
  }
}
