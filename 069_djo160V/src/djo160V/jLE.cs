/*
 * Declares an internal class with no members, so it holds no state.
 */
namespace djo160V {
    internal class jLE
    {
	}
}
