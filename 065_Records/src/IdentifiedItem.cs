/*
 * A sealed item type that passes its key and name unchanged to KeyedNameBase.
 */
namespace Records
{
    internal sealed class IdentifiedItem : KeyedNameBase
    {
        public IdentifiedItem(int key, string name)
            : base(key, name)
        {
        }
    }
}
