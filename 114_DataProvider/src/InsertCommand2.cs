/*
 * Builds an insert command that holds exactly one document. The first binding of Request.v() gives
 * the insert value. The second binding's text is parsed by QueryNode.Parse and rendered by
 * JsonTreeSerializer straight into the same writer as element 0 of the documents array.
 */
using System;

namespace DataProvider
{
    internal sealed class InsertCommand2 : QueryTranslatorBase
    {
        protected internal InsertCommand2(
            IDataSource source,
            ConnectionSettings settings) : base(source, settings)
        {

        }

        protected internal override byte[] GetOpeningBytes()
        {
            BsonDocumentWriter document = new BsonDocumentWriter(null);

            document.BeginDocument();
            document.BeginElement("insert", 2);
            BindingExpression pair = Request.v().GetAt(0);
            document.SetValue(pair.im().K(""));
            document.EndElement();

            document.BeginElement("documents", 4);
            document.BeginElement("0", 3);

            BindingExpression documents = Request.v().GetAt(1);
            QueryNode docs = null;
            // A parse failure is rethrown with throw, which keeps its stack trace, and no bytes
            // are returned.
            try
            {
                docs = QueryNode.Parse(documents.im().K(""));
            }
            catch (Exception) { throw; }

            JsonTreeSerializer writer = new JsonTreeSerializer(document);
            writer.Render(docs);

            document.EndElement();
            document.EndElement();
            document.EndDocument();

            return document.ToBytes();
        }
    }
}
