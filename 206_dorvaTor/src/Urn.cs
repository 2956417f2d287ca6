/*
 * Inherits all behaviour from Urd unchanged, adding no members of its own.
 */
using dorvaTor;

namespace dorvaTor
{
  class Urn : Urd
  {
  }
}
