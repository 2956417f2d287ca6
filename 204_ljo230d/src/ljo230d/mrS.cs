/*
 * Sequential layout of three char pointers, each followed by an int, then a final int.
 */
using System.Runtime.InteropServices;

namespace ljo230d {
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct mrS {

  public char* m;
  public int y;
  public char* c;
  public int f;
  public char* A;
  public int p;
  public int C;
}}
