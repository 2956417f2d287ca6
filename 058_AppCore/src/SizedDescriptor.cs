/*
 * A descriptor that can only be built from a value and text, both passed straight to
 * DescriptorBase.
 */
namespace App.Core {
    internal class SizedDescriptor : DescriptorBase {
        public SizedDescriptor(int value, string text) : base(value, text) {
        }
    }
}
