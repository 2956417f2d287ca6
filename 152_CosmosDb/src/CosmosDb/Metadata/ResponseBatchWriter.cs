/*
 * Each batch read from alt becomes a fresh properties object that is passed to the sink. SetSink
 * must be called before WriteBatches.
 */
using CosmosDb.Metadata;
namespace CosmosDb.Metadata {
 internal sealed class ResponseBatchWriter : JsonNullMode {
 private IResponseSink sink;
 internal ResponseBatchWriter(RequestContext context) : base(context) {
}
 protected internal override void WriteBatches() {
 while (alt.M()) {
 ConnectionProperties batch = amd.et();
 batch.rI(true);
 batch.rF(alt.i());
 batch.rL(alt.V());
 sink.SetResponse(batch);
}
}
 public void SetSink(IResponseSink responseSink) {
 sink = responseSink;
}
}
}
