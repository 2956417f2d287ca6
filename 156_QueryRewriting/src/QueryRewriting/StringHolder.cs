/*
 * Holds one string that is never null: the field starts as "" and SetValue turns null into "".
 * Clear and SetValue always return 0.
 */
namespace QueryRewriting
{
    internal class StringHolder
    {
        public int Length()
        {
            return this.value.Length;
        }

        public int Clear()
        {
            this.value = "";
            return 0;
        }

        public string GetValue()
        {
            return this.value;
        }

        public int SetValue(string newValue)
        {
            this.value = newValue == null ? "" : newValue;
            return 0;
        }

        private string value = "";
    }
}
