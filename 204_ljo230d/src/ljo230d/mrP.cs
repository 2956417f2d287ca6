/*
 * Sequential layout of at least 512 bytes, holding two char pointers, four uints and a void
 * pointer.
 */
using System.Runtime.InteropServices;

namespace ljo230d {
[StructLayout(LayoutKind.Sequential, Size=512)]
internal unsafe struct mrP {

  public char* P;
  public char* K;
  public uint fyz;
  public uint fza;
  public uint e;
  public void* fzb;
  public uint b;
}}
