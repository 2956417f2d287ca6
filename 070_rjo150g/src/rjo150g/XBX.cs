/*
 * Reuses the random-integer formatter XBk unchanged, inheriting all its behavior.
 */
namespace rjo150g {
 internal class XBX : XBk {
 }
}
