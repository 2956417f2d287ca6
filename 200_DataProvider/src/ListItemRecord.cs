/*
 * Carries one list item's id, URL and type as text buffers, plus a long position, each set and
 * read through paired accessors.
 */
namespace DataProvider {
    internal class ListItemRecord {
        private TextBuilder3 id = new TextBuilder3();
        private TextBuilder3 title = new TextBuilder3();
        private TextBuilder3 url = new TextBuilder3();
        private TextBuilder3 itemType = new TextBuilder3();
        private TextBuilder3 description = new TextBuilder3();
        private long position;
        private bool flag;

        public ListItemRecord() {
            position = 0L;
            flag = false;
        }

        public string GetId() {
            string result = id.GetText();

            return result;
        }

        public string GetUrl() {
            string result = this.url.GetText();

            return result;
        }

        /// <summary>
        /// This hides object.GetType. Through a ListItemRecord reference it returns the stored type
        /// text, while through an object reference it still returns the runtime Type.
        /// </summary>
        public string GetType() {
            string result = itemType.GetText();

            return result;
        }

        public long GetPosition() {
            long result = position;

            return result;
        }

        public void SetId(string value) {
            id.SetText(value);
        }

        public void SetUrl(string value) {
            this.url.SetText(value);
        }

        public void SetType(string value) {
            itemType.SetText(value);
        }

        /// <summary>
        /// The position starts at zero and changes only here.
        /// </summary>
        public void SetPosition(long value) {
            position = value;
        }
    }
}
