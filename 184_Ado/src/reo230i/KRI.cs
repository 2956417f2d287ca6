/*
 * Declares KRI as an internal subclass of Gn that adds no members.
 */
namespace reo230i
{
      internal class KRI : Gn
      {}
}
