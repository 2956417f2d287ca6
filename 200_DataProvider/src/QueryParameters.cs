/*
 * Holds query and list parameters as overloaded name pairs: the no-argument form reads a value and
 * the one-argument form writes it. Each writer sets the modified flag, which also starts true.
 * Most text values live in TextBuilder3 buffers, while list name, file name and comment are plain
 * strings.
 */
using System;

namespace DataProvider {
    internal class QueryParameters: System.ICloneable {
        private bool modified;
        private bool extraFlag;
        private string listName;
        private string fileName;
        private string comment;
        private bool isEnabled;
        private bool isLocked;
        private int mode;
        private int rowCount;
        private TextBuilder3 title = new TextBuilder3();
        private TextBuilder3 url = new TextBuilder3();
        private TextBuilder3 query = new TextBuilder3();
        private TextBuilder3 viewName = new TextBuilder3();
        private TextBuilder3 description = new TextBuilder3();
        private TextBuilder3 listItemId = new TextBuilder3();
        private TextBuilder3 folder = new TextBuilder3();
        private TextBuilder3 notes = new TextBuilder3();
        private TextBuilder3 contentType = new TextBuilder3();

        /// <summary>
        /// modified starts true, while mode, row count and both boolean flags start at zero or
        /// false.
        /// </summary>
        public QueryParameters() {
            modified = true;
            extraFlag = false;
            mode = 0;
            isEnabled = false;
            rowCount = 0;
            isLocked = false;
        }

        public string Url() {
            string result = url.GetText();

            return result;
        }

        public string Query() {
            string result = query.GetText();

            return result;
        }

        public int Mode() {
            int result = mode;

            return result;
        }

        public string ViewName() {
            string result = viewName.GetText();

            return result;
        }

        /// <summary>
        /// listName, fileName and comment have no initializer, so their getters return null until a
        /// value is stored.
        /// </summary>
        public string ListName() {
            string result = listName;

            return result;
        }

        public string ListItemId() {
            string result = listItemId.GetText();

            return result;
        }

        public string FileName() {
            string result = fileName;

            return result;
        }

        public string Comment() {
            string result = comment;

            return result;
        }

        public bool IsEnabled() {
            bool result = isEnabled;

            return result;
        }

        public int RowCount() {
            int result = rowCount;

            return result;
        }

        public bool IsLocked() {
            bool result = isLocked;

            return result;
        }

        public string Notes() {
            string result = this.notes.GetText();

            return result;
        }

        public void Url(string value) {
            modified = true;
            url.SetText(value);
        }

        public void Query(string value) {
            modified = true;
            query.SetText(value);
        }

        public void Mode(int value) {
            modified = true;
            mode = value;
        }

        public void ViewName(string value) {
            modified = true;
            viewName.SetText(value);
        }

        /// <summary>
        /// Stores the result of ListManager.SetSiteUrl rather than the raw argument.
        /// </summary>
        public void ListName(string value) {
            modified = true;
            listName = ListManager.SetSiteUrl(value);
        }

        public void ListItemId(string value) {
            modified = true;
            fileName = ListManager.SetSiteUrl(value);
        }

        public void FileName(string value) {
            modified = true;
            comment = ListManager.SetSiteUrl(value);
        }

        public void Comment(bool value) {
            modified = true;
            isEnabled = value;
        }

        public void IsEnabled(bool value) {
            isLocked = true;
            Comment(value);
        }

        public void RowCount(int value) {
            modified = true;
            rowCount = value;
        }

        /// <summary>
        /// Writes the notes text that Notes() reads back.
        /// </summary>
        public void Attributes(string value) {
            modified = true;
            this.notes.SetText(value);
        }

        /// <summary>
        /// MemberwiseClone copies the strings, numbers and flags, but the TextBuilder3 fields are
        /// shared. Url or Query set on the clone therefore also change the original's text.
        /// </summary>
        public object Clone() {
            object result = this.MemberwiseClone();

            return result;
        }
    }
}
