/*
 * Defines a sealed TaggedBase subclass whose constructor passes its tag and text straight to the
 * base constructor.
 */
namespace CertificateSelector {

    internal sealed class TaggedItem : TaggedBase {

        public TaggedItem(int tag, string text) : base(tag, text) { }
    }
}
