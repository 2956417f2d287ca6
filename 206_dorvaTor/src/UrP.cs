/*
 * Inherits all behaviour from UrM unchanged, adding no members of its own.
 */
using dorvaTor;

namespace dorvaTor
{
  class UrP : UrM
  {
  }
}
