/*
 * Unmanaged struct holding ints, a native-sized integer, a CRYPT_ALGORITHM_IDENTIFIER and a void
 * pointer.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace ljo230d {
internal unsafe struct mrW {

  internal int p;
  internal int U;
  internal nint R;
  internal CRYPT_ALGORITHM_IDENTIFIER fzr;
  internal void* fzs;
  internal int t;
  internal int y;
}}
