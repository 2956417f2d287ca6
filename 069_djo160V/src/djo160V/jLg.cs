/*
 * Declares an internal class with an empty body and no members.
 */
namespace djo160V {
    internal class jLg
    {
	}
}
