/*
 * A sequential struct of an Int32 followed by two pointer-sized fields.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace App.CertificateSelection {
  
  [StructLayoutAttribute(LayoutKind.Sequential)]
  internal struct NativeVersion {
    internal Int32 Q;
    internal IntPtr B;
    internal IntPtr X;
  }
}
