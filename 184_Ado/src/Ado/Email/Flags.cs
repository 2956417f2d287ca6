/*
 * Exposes one Disabled check, which always returns false.
 */
using System;

#nullable disable
namespace Ado.Email
{
  internal static class Flags
  {
    public static bool Disabled()
    {
      return false;
    }
  }
}
