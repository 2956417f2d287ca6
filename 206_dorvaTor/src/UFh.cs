/*
 * Subclass of UhW that adds no members, so it behaves exactly as UhW.
 */
namespace dorvaTor {
  class UFh : UhW {
  }
}
