/*
 * Turns the mode value into a numeric code, has XmlHandleRegistry.CreateHandle build a handle from
 * the uri and schemafile values, emits it as "handle", then calls context.Nv once.
 */
using System;

namespace AttributeFormatters
{
  internal class BeginXmlDocument : IOperation
  {
    public string /* IOperation */ Describe()
    {
      string val =
          "<rsb:info desc='Begin read or write an XML document. '> " +
            "<input name='uri' desc='An XML file URI. ' required='true' />" +
            "<input name='mode' desc='Indicates whether the file can be read or written.' values='READ,WRITE' default='READ' required='true' />" +
            "<output name='handle' desc='The handle of the specified XML reader or writer.' />" +
            "<output name='warning#' desc='The warnings of the specified XML reader or writer.' />" +
          "</rsb:info>";
      return val;
    }

    public void /* IOperation */ Execute(IExecutionContext context)
    {
      // The comparison is exact and case-sensitive, so "READ" gives 1 and every other string, such
      // as "read" or "WRITE", gives 2.
      int mode = context.Ld("mode").Equals("READ") ? 1 : 2;
      string handle = XmlHandleRegistry.CreateHandle(mode, context.Ld("uri"), context.Ld("schemafile"), context);

      context.RE("handle", handle);
      context.Nv();
    }
  }
}
