/*
 * Wraps a Payload as a BaseNode that always reports itself non-empty, hands out a new Descriptor
 * on each call, and copies itself by cloning the wrapped payload.
 */
namespace ProviderMetadata {
    internal sealed class SourceWrapper
        : BaseNode {
        private readonly Payload payload;
        public SourceWrapper(Payload source) {
            payload = source;
        }
        public Payload GetSource() {
            Payload result = payload;
            return result;
        }
        public override bool IsEmpty() {
            bool result = false;
            return result;
        }
        public override Descriptor CreateDescriptor() {
            Descriptor result = Descriptor.Create();
            return result;
        }
        public override object Clone() {
            // Throws if the payload is null or if its Clone result is not a Payload.
            object result = new SourceWrapper((Payload)payload.Clone());
            return result;
        }
        protected override void Merge(BaseNode other) {
        }
    }
}
