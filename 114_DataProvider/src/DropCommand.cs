/*
 * Builds a command document holding a single drop element whose value comes from Schema.A(). Only
 * GetOpeningBytes is overridden, so all other behaviour comes from QueryTranslatorBase.
 */
namespace DataProvider
{
    internal sealed class DropCommand : QueryTranslatorBase
    {
        protected internal DropCommand(
            IDataSource source,
            ConnectionSettings settings) : base(source, settings)
        {

        }

        protected internal override byte[] GetOpeningBytes()
        {
            BsonDocumentWriter document = new BsonDocumentWriter(null);

            document.BeginDocument();
            document.BeginElement("drop", 2);
            document.SetValue(Schema.A());
            document.EndElement();
            document.EndDocument();

            return document.ToBytes();
        }
    }
}
