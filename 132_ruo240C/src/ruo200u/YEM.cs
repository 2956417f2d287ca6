/*
 * Subclass of YWp that declares no members of its own.
 */
namespace ruo200u
{
  internal sealed class YEM : YWp
  {
    public YEM() :

      base()
    {
    }
  }
}
