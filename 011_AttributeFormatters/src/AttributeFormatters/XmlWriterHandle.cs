/*
 * Declares the writer handle type, adding nothing to XmlWriterBase.
 */
namespace AttributeFormatters
{
  internal class XmlWriterHandle : XmlWriterBase
  {
  }
}
