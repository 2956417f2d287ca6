/*
 * Inherits all behaviour from UyJ unchanged, adding no members of its own.
 */
using dorvaTor;

namespace dorvaTor
{
  class UyU : UyJ
  {
  }
}
