/*
 * Subclass of UhQ that adds no members, so it behaves exactly as UhQ.
 */
namespace dorvaTor {
  class UFg : UhQ {
  }
}
