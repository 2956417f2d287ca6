/*
 * Wraps an object array in a public field, storing the array that was passed in.
 */
namespace draleRex {

    public sealed class ValueRow
    {
        public object[] Values;

        public ValueRow(object[] values)
        {
            this.Values = values;
        }
    }

}
