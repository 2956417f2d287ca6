namespace dxo150O;

internal sealed class LVq : LVJ
{
  internal LVq()
    : base("rsb:item", "This item cannot be modified.")
  {
  }
}
