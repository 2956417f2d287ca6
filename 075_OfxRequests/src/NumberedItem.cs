/*
 * NamedItemBase subclass that can be built only with both a number and a name.
 */
namespace OfxRequests
{
    class NumberedItem : NamedItemBase
    {
        public NumberedItem(int number, string name)
            : base(number, name)
        {
        }
    }
}
