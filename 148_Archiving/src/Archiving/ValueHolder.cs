/*
 * Stores a single value that callers read through GetValue and that only subclasses can replace
 * through SetValue.
 */
namespace Archiving
{
    #pragma warning disable
    internal abstract class ValueHolder<TValue>
    {
        private TValue value;

        protected ValueHolder(TValue initialValue)
        {
            value = initialValue;
        }

        public TValue GetValue()
        {
            return value;
        }

        protected void SetValue(TValue newValue)
        {
            value = newValue;
        }
    }
}
