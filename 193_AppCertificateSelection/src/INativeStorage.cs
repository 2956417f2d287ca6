/*
 * Imports a second IUnknown-based COM interface. Its U overload taking an IntPtr returns an
 * INativeEnumerator through an out parameter, and declaration order fixes the vtable slots.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace App.CertificateSelection {
  
  [
    ComImport,
    Guid("0C87E64E-3B7A-11D2-B9E0-00C04FD8DBF7"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
  ]
  internal interface INativeStorage {
    void U(
      ref NativeRecord clause); // in

    void U(
      IntPtr Bm,  // in
      out INativeEnumerator ppSink); // out
  }
}
