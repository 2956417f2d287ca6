/*
 * Declares an internal class whose body is empty, so it adds no behavior.
 */
namespace djo160V {
    internal class jLL
    {
	}
}
