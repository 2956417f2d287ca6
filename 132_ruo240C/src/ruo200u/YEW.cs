/*
 * Subclass of WQH that declares no members of its own.
 */
namespace ruo200u
{
  internal sealed class YEW : WQH
  {

    public YEW() : base()
    {
    }

  }
}
