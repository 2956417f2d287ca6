/*
 * Lays out two Int32 fields followed by a one-element wH array, which is marshaled inline in
 * declaration order.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace App.CertificateSelection {
  
  [StructLayoutAttribute(LayoutKind.Sequential)]
  internal struct NativeBlock {
    internal Int32 s;
    internal Int32 N;     
    [MarshalAs(UnmanagedType.ByValArray, SizeConst=1)]
    internal wH[] bxt;
  }
}
