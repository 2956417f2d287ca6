/*
 * Holds a mutable offset and length pair; both fields start at zero.
 */
using System.Security.Cryptography;
using System.Web;

namespace ApiScript.Translation {
internal sealed class Tally {
  public int Offset;
  public int Length;
} // Tally
}
