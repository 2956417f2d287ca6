/*
 * Builds an insert command from two parsed documents in B.k(): the first gives the collection name
 * and the second gives the document text. DocumentParser parses that text, and DocumentWriter
 * copies it into the writer as the only entry of the documents array.
 */
namespace DbBatchProcessing {
    internal sealed class InsertQuery : CommandBase {
        protected internal InsertQuery(DatabaseContext context, CommandSpec spec) : base(context, spec) {
        }
        protected internal override byte[] Serialize() {
            BsonWriter writer = new BsonWriter(null);
            writer.q();
            writer.H("insert", 2);
            ParsedDocument collection = this.B.k().R(0);
            writer.f(collection.Kp().k(""));
            writer.G();
            writer.H("documents", 4);
            // The array holds one element, keyed "0", so each command inserts exactly one
            // document.
            writer.H("0", 3);
            ParsedDocument document = this.B.k().R(1);
            DocumentParser parser = null;
            try {
                parser = DocumentParser.u(document.Kp().k(""));
            } catch (System.Exception) {
                throw;
            }
            DocumentWriter documentWriter = new DocumentWriter(writer);
            documentWriter.mX(parser);
            // These two G calls pair with the H calls for "0" and "documents", in reverse order.
            writer.G();
            writer.G();
            writer.x();
            byte[] result = writer.t();
            return result;
        }
    }
}
