/*
 * Builds a command document with one $eval element whose text comes from the first binding of
 * Request.v(), read through im().K(""). Only GetOpeningBytes is overridden, and everything else
 * comes from QueryTranslatorBase.
 */
namespace DataProvider
{
    internal sealed class EvalCommand : QueryTranslatorBase
    {
        protected internal EvalCommand(
            IDataSource source,
            ConnectionSettings settings) : base(source, settings)
        {

        }

        protected internal override byte[] GetOpeningBytes()
        {
            BsonDocumentWriter document = new BsonDocumentWriter(null);

            document.BeginDocument();
            document.BeginElement("$eval", 13);
            BindingExpression pair = Request.v().GetAt(0);
            document.SetValue(pair.im().K(""));
            document.EndElement();
            document.EndDocument();

            return document.ToBytes();
        }
    }
}
