/*
 * Forwards three constructor forms to TagBase; the parameterless one supplies code 0.
 */
namespace App.Naming {
    internal class TagWithDefaults : TagBase {
        public TagWithDefaults() : base(0) {
        }
        public TagWithDefaults(int code, string text) : base(code, text) {
        }
        public TagWithDefaults(string text) : base(text) {
        }
    }
}
