/*
 * Sequential native layout holding a uint followed by a native-sized integer.
 */
using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace ljo230d {
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct mrN {

  public uint c;
  public nint k;
}}
