/*
 * Holds only a parameterless constructor and a private static lock object.
 */
namespace dwo200f
{
  using MelmeTro;

  internal class dcN
  {
    public dcN()
    {
    }

    private static object syncRoot = new object();

  }
}
