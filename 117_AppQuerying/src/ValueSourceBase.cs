/*
 * Abstract KeyedValueBase subclass implementing IValueSource and IValueHolder; its static byte
 * array is one copy shared by every instance and subclass.
 */
namespace App.Querying
{
	internal abstract class ValueSourceBase : KeyedValueBase, IValueSource, IValueHolder
    {
        //Fields
        internal static byte[] CachedData;

        //Methods
        public ValueSourceBase(string name, IValueSource source) : base(name, source)
        {
        }


        /// <summary>
        /// Always returns null as the default record.
        /// </summary>
        protected override Record CreateDefault()
        {
            Record record = null;
            return record;
        }
    }
}
