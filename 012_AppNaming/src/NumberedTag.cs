/*
 * Passes a numeric code and text unchanged to the TagBase constructor.
 */
namespace App.Naming {
    internal class NumberedTag : TagBase {
        public NumberedTag(int code, string text) : base(code, text) {
        }
    }
}
