/*
 * Declares an internal class that has no members, fields or behavior.
 */
namespace rjo150g {
    internal class XCs {
    }

}
