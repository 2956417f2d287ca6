/*
 * Declares an empty class holding only a parameterless constructor, nothing else.
 */
using DataProvider;

namespace DataProvider {
internal class NoOpStub
{
	public NoOpStub()
	{
	}
}

}
