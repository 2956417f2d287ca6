/*
 * Loads an operation's settings from the document, then fills in the connection values.
 */
namespace cco150I
{
  internal class yIG
  {
    protected internal yjS _cfg = null;

    protected internal void y(yfj doc)
    {
      _cfg = doc.Is();

      yIe.W(doc, _cfg);
    }
  }
}
