/*
 * Concrete NamedItemBase subclass adding no members; its constructors only pass their arguments on
 * to base constructors.
 */
namespace OfxRequests
{
    class DefaultNamedItem : NamedItemBase
    {
        /// <summary>
        /// Passes 0 to a base constructor.
        /// </summary>
        public DefaultNamedItem()
            : base(0)
        {
        }
        public DefaultNamedItem(int number, string name)
            : base(number, name)
        {
        }
        public DefaultNamedItem(string name)
            : base(name)
        {
        }
    }
}
