/*
 * Item subtype whose constructors only forward their arguments to ItemBase.
 */
namespace App.Records {
    internal class DefaultItem : ItemBase {
        /// <summary>
        /// The parameterless form passes code 0 to the base.
        /// </summary>
        public DefaultItem() : base(0) {
        }

        public DefaultItem(int code, string label) : base(code, label) {
        }

        public DefaultItem(string label) : base(label) {
        }
    }
}
