/*
 * Subclass of Urt with no members of its own; all its behavior is inherited.
 */
namespace dorvaTor {
  class UFd : Urt {
  }
}
