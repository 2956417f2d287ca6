/*
 * Holds a UInt32, a pointer and three Int32 values. C# structs default to sequential layout, so
 * this order is the native order.
 */
using System;

namespace App.CertificateSelection {
  
  internal struct NativeItem {
    internal UInt32 L;
    internal IntPtr s;
    internal Int32 bxs;
    internal Int32 N;
    internal Int32 Q;
  }
}
