/*
 * Wraps an object array that is exposed only through GetValues.
 */
namespace QueryEngine
{
    class ValueBag
    {
        private object[] values;

        public object[] GetValues() => values;
    }
}
