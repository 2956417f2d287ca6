/*
 * Base holder for one string, with virtual GetText and SetText that subclasses may redirect.
 */
namespace QueryEngine
{
    class TextHolder
    {
        private string text;

        public virtual string GetText() => text;

        public virtual void SetText(string value)
        {
            text = value;
        }

    }
}
