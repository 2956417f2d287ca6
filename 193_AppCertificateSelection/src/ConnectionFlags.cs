/*
 * Defines ten combinable bit flags, one per power of two from 1 to 512, with no member for zero.
 */
using System;

namespace App.CertificateSelection {
  
  [Flags()]
  internal enum ConnectionFlags : int {
    G = 1,
    H = 2,
    w = 4,
    s = 8,
    I = 16,
    e = 32,
    n = 64,
    v = 128,
    C = 256,
    k = 512,
  }
  
}
