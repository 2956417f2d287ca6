/*
 * Serializes a single-field drop command whose value is the collection name from U.P(), the same
 * source the aggregate command uses, and returns the finished bytes.
 */
namespace DbBatchProcessing {
    internal sealed class DropCollectionQuery : CommandBase {
        protected internal DropCollectionQuery(DatabaseContext context, CommandSpec spec) : base(context, spec) {
        }
        protected internal override byte[] Serialize() {
            BsonWriter writer = new BsonWriter(null);
            writer.q();
            writer.H("drop", 2);
            writer.f(this.U.P());
            writer.G();
            writer.x();
            byte[] result = writer.t();
            return result;
        }
    }
}
