/*
 * Inherits everything from USA without adding or changing any member.
 */
using dorvaTor;

namespace dorvaTor
{
  class UyV : USA
  {
  }
}
