/*
 * Groups two integers in one mutable object whose fields callers set and read directly.
 */
using System.Data.Common;

namespace DataProviderCore 
{ 
  internal sealed class NumericPair
  {
    public int First;
    public int Second;
  }
}
