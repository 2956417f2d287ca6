/*
 * Holds one response entry as text buffers for key, value, type name, name and extra, plus an
 * integer index. Each is read and written through its own getter and setter pair.
 */
namespace DataProvider {
    internal class ResponseFields {
        private TextBuilder3 keyText = new TextBuilder3();
        private TextBuilder3 valueText = new TextBuilder3();
        private TextBuilder3 description = new TextBuilder3();
        private TextBuilder3 typeName = new TextBuilder3();
        private TextBuilder3 name = new TextBuilder3();
        private TextBuilder3 extra = new TextBuilder3();
        private int index;

        /// <summary>
        /// The index starts at zero and changes only through SetIndex.
        /// </summary>
        public ResponseFields() {
            index = 0;
        }

        public string GetKey() {
            string result = keyText.GetText();

            return result;
        }

        public string GetValue() {
            string result = valueText.GetText();

            return result;
        }

        public string GetTypeName() {
            string result = typeName.GetText();

            return result;
        }

        public string GetName() {
            string result = this.name.GetText();

            return result;
        }

        public string GetExtra() {
            string result = extra.GetText();

            return result;
        }

        public int GetIndex() {
            int result = index;

            return result;
        }

        /// <summary>
        /// Each setter writes into the same buffer its getter reads, so a value set here is
        /// returned by the matching getter until the next set.
        /// </summary>
        public void SetKey(string text) {
            keyText.SetText(text);
        }

        public void SetValue(string text) {
            valueText.SetText(text);
        }

        public void SetTypeName(string text) {
            typeName.SetText(text);
        }

        public void SetName(string text) {
            this.name.SetText(text);
        }

        public void SetExtra(string text) {
            extra.SetText(text);
        }

        public void SetIndex(int value) {
            index = value;
        }
    }
}
