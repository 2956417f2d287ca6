/*
 * Holds a field's index, which starts at zero, and six text values, each kept in its own
 * TextBuffer; the class offers no members to read or change them.
 */
namespace AmazonS3Metadata
{
    internal class ListFieldState
    {
        private int index = 0;
        private TextBuffer name = new TextBuffer();
        private TextBuffer title = new TextBuffer();
        private TextBuffer fieldType = new TextBuffer();
        private TextBuffer defaultValue = new TextBuffer();
        private TextBuffer description = new TextBuffer();
        private TextBuffer rawXml = new TextBuffer();
        public ListFieldState()
        {
            index = 0;
        }
    }
}
