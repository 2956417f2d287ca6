/*
 * Declares a class with only a private constructor, so no outside code can create one.
 */
namespace QueryEngine {
internal class StaticUtilities {
private StaticUtilities() {
}
}
}
