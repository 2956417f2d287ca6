/*
 * A sequential Unicode struct of three 32-bit integers, a NativeGuid and three pointer-sized
 * fields. Its size therefore differs between 32-bit and 64-bit processes.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace App.CertificateSelection {
  
  [StructLayoutAttribute(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
  internal struct NativeHeader {
    [MarshalAs(UnmanagedType.I4)]
    internal int size;
    [MarshalAs(UnmanagedType.U4)]
    internal uint flags;
    [MarshalAs(UnmanagedType.U4)]
    internal uint reserved;
    internal NativeGuid descriptor;
    internal IntPtr handle;
    internal IntPtr buffer;
    internal IntPtr extra;
  }
}
