/*
 * Renders an item as text through a ValueView built from the item and its Level.
 */
namespace App.Buffers {
    internal class LevelDescriptor : ItemBase {
        /// <summary>
        /// Defaults to 1, and ToString reads it each time text is built.
        /// </summary>
        internal int Level = 1;
        internal LevelDescriptor() {
        }
        public override string ToString() {
            ValueView view = new ValueView(this, Level);
            string text = view.ToString();
            return text;
        }
    }
}
