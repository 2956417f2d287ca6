/*
 * Builds an interchange writer whose EDI standard is set to 1 when constructed.
 */
namespace Compression
{
    internal sealed class EdiDocumentWriter : EdiInterchangeWriter
    {

        public EdiDocumentWriter(object listener, object settings) : base(listener, settings)
        {
            SetEdiStandard(1);
        }
    }
}
