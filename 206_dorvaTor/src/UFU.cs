/*
 * Adds nothing to UFJ, so it shares UFJ's descriptor, random source and behavior.
 */
namespace dorvaTor {
  class UFU : UFJ {
  }
}
