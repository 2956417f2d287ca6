/*
 * Two ItemBase subclasses that only forward constructor arguments: NumberedItem needs a number and
 * name, and FlexibleItem also accepts a name alone or nothing.
 */
namespace App.Items
{
    internal class NumberedItem : ItemBase
    {
        public NumberedItem(int number, string name) : base(number, name)
        {
        }
    }

    internal class FlexibleItem : ItemBase
    {
        /// <summary>
        /// With no arguments, 0 goes to ItemBase's one-argument constructor.
        /// </summary>
        public FlexibleItem() : base(0)
        {
        }

        public FlexibleItem(int number, string name) : base(number, name)
        {
        }

        public FlexibleItem(string name) : base(name)
        {
        }
    }
}
