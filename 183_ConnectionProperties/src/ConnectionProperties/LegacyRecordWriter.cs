/*
 * Uses a JsonStreamFlatten set before base configuration, which then keeps it; Start resets the
 * repeat keys but skips scanning element paths.
 */
namespace ConnectionProperties {
    internal class LegacyRecordWriter : GenericRecordWriter {
        public LegacyRecordWriter(ContextHandle a) : base(a) {
        }

        public override void Configure(ContextHandle a) {
            this.RecordWriter = new JsonStreamFlatten(a);
            base.Configure(a);
        }

        public override void Start() {
            this.RecordWriter.ResetKeys(RepeatElements);
        }
    }
}
