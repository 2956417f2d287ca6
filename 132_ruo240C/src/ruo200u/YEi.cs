/*
 * Subclass of YWp that declares no members of its own.
 */
namespace ruo200u
{
  internal sealed class YEi : YWp
  {
    public YEi() :

      base()
    {
    }
  }
}
