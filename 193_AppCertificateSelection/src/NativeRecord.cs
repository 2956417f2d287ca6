/*
 * A sequential Unicode struct passed by reference to INativeStorage.U. Field c marshals as a
 * pointer to UTF-16 text, and q is a raw NativeHeader pointer that needs unsafe code.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace App.CertificateSelection {
  [StructLayoutAttribute(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
  internal struct NativeRecord {
    [MarshalAs(UnmanagedType.I4)]
    internal int f;
    [MarshalAs(UnmanagedType.LPWStr)]
    internal string c;
    [MarshalAs(UnmanagedType.I4)]
    internal int O;
    internal unsafe NativeHeader* q;
    [MarshalAs(UnmanagedType.I4)]
    internal int x;
    [MarshalAs(UnmanagedType.I4)]
    internal int R;
    internal IntPtr S;
  }
}
