/*
 * Writes one kind of node to the XML writer behind the handle input. The type input is mapped to a
 * code from 1 to 7. The name#, value# and namespace# inputs are collected in index order and
 * passed with that code to XmlHandleRegistry.WriteNodes. The finally block runs whether writing
 * succeeds or throws.
 */
using System;

namespace AttributeFormatters
{
  internal class PutXmlValues : IOperation
  {
    public string /* IOperation */ Describe()
    {
      string val =
          "<rsb:info desc='Puts values to an XML document. '> " +
            "<input name='uri' desc='An XML file URI. ' />" +
            "<input name='handle' desc='The handle of the specified XML reader.' />" +
            "<input name='type' desc='The input type.' values='ELEMENT,ENDELEMENT,ATTRIBUTE,STRING,EVDEFEN,COMMENT,RAW' default='ELEMENT'/>" +
            "<input name='name#' desc='The name of ELEMENT or ATTRIBUTE.'/>" +
            "<input name='value#' desc='The value of ELEMENT or ATTRIBUTE.  The value of EVDEFEN, COMMENT or RAW type.  If value is set for ELEMENT, means a simple XML element with no attributes and the specified value between the opening and closing tags./>" +
            "<input name='namespace#' desc='The namespace of ELEMENT or ATTRIBUTE.'/>" +
            "<output name='edi:warning#' desc='The warnings of the specified XML writer.' />" +
          "</rsb:info>";
      return val;
    }

    public void /* IOperation */ Execute(IExecutionContext context)
    {
      XmlWriterHandle doc = XmlHandleRegistry.GetWriter(context, context.Ld("handle"));
      try
      {
        string type = context.Ld("type");
        // The codes follow the order of the values list in Describe, from ELEMENT=1 through RAW=7.
        // Matching is exact and case-sensitive, so "element" reaches the else branch and throws
        // NEG, after which the finally block still runs.
        int itype = -1;
        if (type.Equals("ELEMENT"))
        {
          itype = 1;
        }
        else if (type.Equals("ENDELEMENT"))
        {
          itype = 2;
        }
        else if (type.Equals("ATTRIBUTE"))
        {
          itype = 3;
        }
        else if (type.Equals("STRING"))
        {
          itype = 4;
        }
        else if (type.Equals("EVDEFEN"))
        {
          itype = 5;
        }
        else if (type.Equals("COMMENT"))
        {
          itype = 6;
        }
        else if (type.Equals("RAW"))
        {
          itype = 7;
        }
        else
        {
          throw new NEG("Unknown input type.");
        }

        // The three lists are filled independently and their counts are not checked against each
        // other here. Pairing name, value and namespace entries by index is left to WriteNodes.
        ItemList<string> name = new ItemList<string>();
        int vsize = context.NZ("name");
        for (int i = 0; i < vsize; i++)
        {
          name.Add(context.Rp("name", i));
        }

        ItemList<string> value = new ItemList<string>();
        vsize = context.NZ("value");
        for (int i = 0; i < vsize; i++)
        {
          value.Add(context.Rp("value", i));
        }

        ItemList<string> ns = new ItemList<string>();
        vsize = context.NZ("namespace");
        for (int i = 0; i < vsize; i++)
        {
          ns.Add(context.Rp("namespace", i));
        }

        XmlHandleRegistry.WriteNodes(doc, itype, name, value, ns);
      }
      finally
      {
        // Close the temporary writer when no handle was given.
        if (doc != null && ParseHelper.ak(context.Ld("handle")))
        {
          // doc.b runs only for a writer that was obtained while the handle input passes
          // ParseHelper.ak. A writer reached through a handle is left for
          // XmlHandleRegistry.CloseHandle, which EndXmlDocument calls.
          doc.b();
        }
      }
    }
  }
}
