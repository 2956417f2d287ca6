/*
 * Empty class with only a parameterless constructor and no state.
 */
namespace ljo230d
{
 internal class CaQ
 {
  public CaQ()
  {
  }
 }
}
