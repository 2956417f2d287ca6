/*
 * Declares an empty internal class with no members or behavior.
 */
namespace frp240r {
internal class EmptyHelper {
}
}
