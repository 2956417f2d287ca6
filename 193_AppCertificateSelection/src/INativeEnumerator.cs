/*
 * Imports a COM interface, derived from IUnknown and identified by its Guid attribute, whose
 * methods pass NativeItem and NativeVersion structs and pointer outputs by reference.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace App.CertificateSelection {
  
  /// <summary>
  /// With ComImport, methods map to vtable slots in declaration order. Inserting, removing or
  /// reordering any of the nine methods, including the overloads of U, y and W, would route later
  /// calls to the wrong slot.
  /// </summary>
  [ComImport]
  [Guid("0000010e-0000-0000-C000-000000000046")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  internal interface INativeEnumerator {
    void U(
      ref NativeItem pContext, // in
      ref NativeVersion pResult); // out
    
    void y(
      ref NativeItem pContext, // in
      ref NativeVersion pResult); // out
    
    void U(
      ref NativeItem pContext); // in

    void W(
      ref NativeItem pContext, // in
      ref NativeItem pResult); // out

    void E(
      ref NativeItem pContext, // in
      ref NativeVersion pResult, // out
      bool keyMode); 

    void J(
      Int32 dwDirection, // in
      ref IntPtr pSinkBuffer); // out
    
    void L(
      ref NativeItem bm, // in
      Int32 structLevel, // in
      ref IntPtr pSrc, // out     
      ref Int32 len);  // out
    
    void y(
      Int32 structLevel); // in
    
    void W(
      ref IntPtr pSinkBuffer); // out
  }
}
