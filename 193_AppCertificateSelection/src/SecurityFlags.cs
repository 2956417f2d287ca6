/*
 * Defines twelve combinable bit flags, powers of two from 1 to 2048, with no member for zero.
 */
using System;

namespace App.CertificateSelection {
  
  [Flags()]
  internal enum SecurityFlags : int {
    S = 1,
    f = 2,
    L = 4,
    a = 8,
    c = 16,
    W = 32,
    j = 64,
    V = 128,
    k = 256,
    M = 512,
    n = 1024,
    R = 2048,
  }
  
}
