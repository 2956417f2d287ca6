/*
 * Empty class whose only member is a parameterless constructor.
 */
namespace rxo220u
{
  internal class SkY
  {
    public SkY()
    {
    }
  }
}
