namespace dxo150O;

internal sealed class LVq : CodedException
{
  internal LVq()
    : base("rsb:item", "This item cannot be modified.")
  {
  }
}
