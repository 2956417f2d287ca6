/*
 * Declares an empty internal class with no fields or methods.
 */
namespace djo160V {
    internal class jLF
    {
	}
}
