/*
 * Sequential native layout with an mrE pointer among four uints and a native-sized integer.
 */
using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace ljo230d {
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct mrQ {

  public uint P;
  public mrE* p;
  public uint K;
  public uint e;
  public nint T;
  public uint b;
}}
