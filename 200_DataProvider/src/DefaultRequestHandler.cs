/*
 * DefaultRequestHandler is a NullWriter that has only a parameterless constructor and adds nothing
 * of its own.
 */
namespace DataProvider
{
	internal class DefaultRequestHandler : NullWriter
  {
    public DefaultRequestHandler()
    {
    }
  }
}
