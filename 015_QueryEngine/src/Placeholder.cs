/*
 * Declares an empty internal class with no members.
 */
namespace QueryEngine {
	internal class Placeholder {
	}
}
