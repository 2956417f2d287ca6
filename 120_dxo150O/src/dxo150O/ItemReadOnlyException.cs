namespace dxo150O;

internal sealed class ItemReadOnlyException : CodedException
{
  internal ItemReadOnlyException()
    : base("rsb:item", "This item cannot be modified.")
  {
  }
}
