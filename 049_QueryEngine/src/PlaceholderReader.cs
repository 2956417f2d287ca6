/*
 * Declares an empty class with a parameterless constructor and no state.
 */
namespace QueryEngine
{
  internal class PlaceholderReader
  {
    public PlaceholderReader()
    {
    }
  }
}
