/*
 * Passes the handle value to XmlHandleRegistry.CloseHandle and emits nothing; this is the
 * counterpart of BeginXmlDocument, whose CreateHandle result is that handle.
 */
namespace AttributeFormatters
{
  internal class EndXmlDocument : IOperation
  {
    public string /* IOperation */ Describe()
    {
      string val =
        "<rsb:info desc='End read or write an XML document. '> " +
        "<input name='handle' desc='The handle of the specified XML reader.' required='true' />" +
        "</rsb:info>";
      return val;
    }

    public void /* IOperation */ Execute(IExecutionContext context)
    {
      XmlHandleRegistry.CloseHandle(context.Ld("handle"));
    }
  }
}
