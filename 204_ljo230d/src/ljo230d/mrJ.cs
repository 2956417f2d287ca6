/*
 * Sequential native layout with a CERT_CONTEXT pointer, a CERT_TRUST_STATUS, two mro pointers and
 * a char pointer.
 */
using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace ljo230d {
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct mrJ {

  public int P;
  public CERT_CONTEXT* fzc;
  public CERT_TRUST_STATUS fzd;
  public nint D;
  public mro* fze;
  public mro* K;
  public char* fzf;
}}
