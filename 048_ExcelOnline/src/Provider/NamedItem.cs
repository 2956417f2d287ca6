/*
 * Sealed item type that passes its name and context unchanged to NamedItemBase.
 */
namespace Provider
{
  sealed class NamedItem : NamedItemBase
  {
    public NamedItem(string name, ItemContext context) : base(name, context) { }
  }
}
