/*
 * Inherits all behaviour from UyF unchanged, adding no members of its own.
 */
using dorvaTor;

namespace dorvaTor
{
  class Uyc : UyF
  {
  }
}
