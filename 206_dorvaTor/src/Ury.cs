/*
 * Inherits all behaviour from Urr unchanged, adding no members of its own.
 */
using dorvaTor;

namespace dorvaTor
{
  class Ury : Urr
  {
  }
}
