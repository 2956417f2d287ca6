/*
 * Selects the node paths that match the xpath input in the handle's reader and emits each one as
 * the "xpath" attribute, calling context.Nv after each; when nothing matches, nothing is emitted.
 */
using System;

namespace AttributeFormatters
{
  internal class LoopXmlXPaths : IOperation
  {
    public string /* IOperation */ Describe()
    {
      string val =
        "<rsb:info desc='Loop from an XML document.'>" +
          "<input name='uri' desc='An XML file URI. ' />" +
          "<input name='handle' desc='The handle of the specified XML reader.' />" +
          "<input name='xpath' desc='The XPath of the specified segment.' required='true'/>" +
          "<output name='xpath' desc='The XPaths that match the specified input.' />" +
        "</rsb:info>";
      return val;
    }

    public void /* IOperation */ Execute(IExecutionContext context)
    {
      string xp = context.Ld("xpath");
      ItemList<string> xps = XmlHandleRegistry.SelectXPathNodes(XmlHandleRegistry.GetReader(context, context.Ld("handle")), xp);
      // Paths are emitted in the order that SelectXPathNodes returns them.
      for (int c = 0; c < xps.S(); ++c)
      {
        context.RE("xpath", (String)xps.o(c));
        context.Nv();
      }
    }
  }
}
