/*
 * Carries one list item's index and five text values behind paired getters and setters. Each text
 * value lives in its own TextBuffer. A setter hands the string to that buffer's f, and the
 * matching getter returns the same buffer's x, so name, title, description, value and extra never
 * share storage. The index is a plain int that starts at zero and is stored as given.
 */
namespace AmazonS3Metadata
{
    internal class ListItemInfo
    {
        private int index = 0;
        private TextBuffer name = new TextBuffer();
        private TextBuffer title = new TextBuffer();
        private TextBuffer description = new TextBuffer();
        private TextBuffer value = new TextBuffer();
        private TextBuffer extra = new TextBuffer();
        public ListItemInfo()
        {
            index = 0;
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
        public string GetDescription()
        {
            string result = description.x();
            return result;
        }
        public string GetValue()
        {
            string result = value.x();
            return result;
        }
        public string GetExtra()
        {
            string result = extra.x();
            return result;
        }
        public int GetIndex()
        {
            int result = index;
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
        public void SetDescription(string text)
        {
            description.f(text);
        }
        public void SetValue(string text)
        {
            value.f(text);
        }
        public void SetExtra(string text)
        {
            extra.f(text);
        }
        /// <summary>
        /// No range check is made, so negative or oversized indexes are kept and returned unchanged
        /// by GetIndex.
        /// </summary>
        public void SetIndex(int newIndex)
        {
            index = newIndex;
        }
    }
}
