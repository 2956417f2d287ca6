/*
 * Holds a view's name, title, value and default text in separate TextBuffers, with default and
 * hidden flags that start false. Each setter hands its string to its own buffer's f, and the
 * matching getter returns that buffer's x, so GetDefault reads only defaultValue and never value.
 */
namespace AmazonS3Metadata
{
    internal class ListViewOptions
    {
        private bool isDefault = false;
        private bool isHidden = false;
        private TextBuffer name = new TextBuffer();
        private TextBuffer url = new TextBuffer();
        private TextBuffer title = new TextBuffer();
        private TextBuffer value = new TextBuffer();
        private TextBuffer defaultValue = new TextBuffer();
        private TextBuffer extra = new TextBuffer();
        /// <summary>
        /// Sets both flags to false again, the same values their initializers give.
        /// </summary>
        public ListViewOptions()
        {
            isDefault = false;
            isHidden = false;
        }
        public string GetName()
        {
            string result = name.x();
            return result;
        }
        public string GetTitle()
        {
            string result = title.x();
            return result;
        }
        public string GetValue()
        {
            string result = value.x();
            return result;
        }
        public string GetDefault()
        {
            string result = defaultValue.x();
            return result;
        }
        public void SetName(string text)
        {
            name.f(text);
        }
        public void SetTitle(string text)
        {
            title.f(text);
        }
        public void SetValue(string text)
        {
            value.f(text);
        }
        public void SetDefault(string text)
        {
            defaultValue.f(text);
        }
    }
}
