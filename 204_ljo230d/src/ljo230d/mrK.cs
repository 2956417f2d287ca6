/*
 * Sequential native layout of an int, two uints and a char pointer.
 */
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace ljo230d {
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct mrK {

  public int s;
  public uint k;
  public uint X;
  public char* N;
}}
