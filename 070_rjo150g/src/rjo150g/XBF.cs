/*
 * Declares an internal class that adds no members to base Xnp.
 */
namespace rjo150g {

 internal class XBF : Xnp {
 }
}
