/*
 * An immutable name/value pair held by both header tables and returned by their lookups; its
 * fields are set only in the constructor.
 */
namespace QueryEngine
{
    internal sealed class HeaderField
    {
        private string name = "";
        private string value = "";

        public HeaderField(string elb, string elb2)
        {
            this.name = elb;
            this.value = elb2;
        }

        public string GetName()
        {
            return this.name;
        }

        public string GetValue()
        {
            return this.value;
        }
    }
}
