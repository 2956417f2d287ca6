/*
 * Stores a value under a null first base argument; xDC wraps this instance in oWM.
 */
namespace frp230P
{
internal sealed class oBe : aLL
{
 public oBe(object value)
   : base(null, value)
 { }
 protected internal override aec xDC()
 {
  // Each call builds a new oWM, passing false.
  aec result = new oWM(false, (aLL)this);
  return result;
 }
}
}
