/*
 * The handler k is a ResponseBatchWriter created by CreateHandler. BindSink casts k, so
 * CreateHandler must run first.
 */
using CosmosDb.Metadata;
namespace CosmosDb.Metadata {
 internal sealed class JsonResponseWriter : sDK {
 public JsonResponseWriter(RequestContext context) : base(context) {
}
 public override void BindSink(object sink) {
 ((ResponseBatchWriter) k).SetSink((IResponseSink) sink);
}
 public override void CreateHandler(RequestContext context) {
 k = new ResponseBatchWriter(context);
}
}
}
