/*
 * Declares a class with no members whose private constructor prevents instances.
 */
namespace DataProvider{
  internal class StaticUtilities {
    private StaticUtilities() {
    }
  }
}
