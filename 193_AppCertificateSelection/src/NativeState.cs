/*
 * Numbers nine states from 1 to 9. Zero, which is the default value, has no name.
 */
namespace App.CertificateSelection {
  internal enum NativeState: int {
    s = 1,
    N = 2,
    Q = 3,
    r = 4,
    p = 5,
    m = 6,
    o = 7,
    g = 8,
    Y = 9
  }
}
