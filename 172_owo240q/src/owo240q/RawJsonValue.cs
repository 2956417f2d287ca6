/*
 * Wraps one string given at construction and returns it unchanged from w.
 */
namespace owo240q
{
    internal sealed class RawJsonValue
    {
        private string text;

        public RawJsonValue(string value)
        {
            text = value;
        }

        public string w()
        {
            return text;
        }
    }
}
