/*
 * Declares an empty internal class with no members or behavior.
 */
namespace CacheProvider {
  internal class CacheOptionsHolder {
  }
}
