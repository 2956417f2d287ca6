/*
 * Wraps a fixed string as an ITextSource whose GetText returns it unchanged, null included.
 */
#pragma warning disable 109
namespace QueryRewriting
{
    internal class MessageText:ITextSource
    {
        private string text;
        
        public MessageText(string text):base()
        {
            this.text = text;
        }        
        public string GetText()
        {
            return text;
        }

    }
}
