/*
 * Serializes a single $eval command. It is written with the BSON JavaScript code type, and its
 * text is the first parsed document in B.k(), read through Kp().k with an empty argument.
 */
namespace DbBatchProcessing {
    internal sealed class EvalQuery : CommandBase {
        protected internal EvalQuery(DatabaseContext context, CommandSpec spec) : base(context, spec) {
        }
        protected internal override byte[] Serialize() {
            BsonWriter writer = new BsonWriter(null);
            writer.q();
            writer.H("$eval", 13);
            ParsedDocument script = this.B.k().R(0);
            writer.f(script.Kp().k(""));
            writer.G();
            writer.x();
            byte[] result = writer.t();
            return result;
        }
    }
}
