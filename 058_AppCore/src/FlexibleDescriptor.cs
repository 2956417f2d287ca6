/*
 * Builds a DescriptorBase from nothing (which passes 0), from a value with text, or from text
 * alone.
 */
namespace App.Core {
    internal class FlexibleDescriptor : DescriptorBase {
        public FlexibleDescriptor() : base(0) {
        }
        public FlexibleDescriptor(int value, string text) : base(value, text) {
        }
        public FlexibleDescriptor(string text) : base(text) {
        }
    }
}
