/*
 * Builds an insert command whose collection name and document content both come from literals in
 * the request context. The content is parsed from binary or from text, and a single document is
 * wrapped so it reaches the "documents" field the same way as several.
 */
using System;

namespace ApiScript.Translation {
    internal sealed class InsertOperation : OperationBase {

        protected internal InsertOperation(DatabaseSession session, ConnectionSettings settings) : base(session, settings, new PathBuilder()) {
        }

        protected internal override byte[] GetRequestBytes() {
            BsonWriter writer = new BsonWriter(null);
            writer.BeginDocument();
            writer.BeginSimpleElement("insert", 2);
            LiteralExpression collection = Context.o().c(0);
            writer.SetValue(collection.Rq().r(""));
            writer.EndElement();
            LiteralExpression content = Context.o().c(1);
            BsonNode documents = null;
            // A d() value of 1 selects the binary path; any other value treats the content as BSON
            // text.
            if (content.d() == 1) {
                documents = BsonNode.FromBinaryValue(content.d(), content.P());
            } else {
                documents = BsonNode.ParseBsonText(content.Rq().r(""));
            }
            // Content that fails to parse stops the build with an exception naming the content,
            // before anything is written under documents.
            if (documents == null) {
                string message = "Failed to parse BSON content '{0}'.";
                object[] args = new object[1];
                args[0] = content.j();
                throw ErrorMessages.CreateException(null, message, args);
            }
            // A type-3 result is renamed "0" and becomes the only child of a new type-4 node,
            // which is then written under the name "documents".
            if (documents.Type == 3) {
                documents.Name = "0";
                BsonNode array = new BsonNode();
                array.Type = 4;
                array.AddChild(documents);
                documents = array;
            }
            documents.Name = "documents";
            DocumentBuilder2 builder = new DocumentBuilder2(writer);
            builder.WriteDocument(documents);
            AppendDatabase(writer);
            writer.EndDocument();
            byte[] bytes = writer.ToByteArray();
            return bytes;
        }
    }
}
