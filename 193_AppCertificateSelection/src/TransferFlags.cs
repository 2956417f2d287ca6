/*
 * Defines ten combinable bit flags from 1 to 512, one bit each.
 */
using System;

namespace App.CertificateSelection {
  
  [Flags()]
  internal enum TransferFlags : int {
    n = 1,
    r = 2,
    L = 4,
    o = 8,
    h = 16,
    D = 32,
    E = 64,
    Q = 128,
    A = 256,
    I = 512,
  }
}
