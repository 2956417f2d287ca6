/*
 * Reads values by XPath from the XML reader behind the handle input. Each map:* entry pairs an
 * attribute name with an XPath. For every repeat-element node path, that XPath is appended to the
 * path and its value is looked up. In ITEM mode each repeat element ends with its own context.Nv
 * call. In array mode, values go through context.sB at index c1 and one context.Nv follows the
 * whole loop.
 */
using System;

namespace AttributeFormatters
{
  internal class GetXmlValues : IOperation
  {
    public string /* IOperation */ Describe()
    {
      string val =
          "<rsb:info desc='Get values from an XML document.'>" +
            "<input name='uri' desc='An XML file URI. ' />" +
            "<input name='handle' desc='The handle of the specified XML reader.' />" +
            "<input name='map:*' desc='This set of inputs contains one or more mappings of an attribute name and an XPath that specifies the value or values to retrieve from the XML document. For example, the attribute name map:item that has a value of /rss/channel/item will push an attribute named item with the value or values of the items returned from the XPath.' required='true'/>" +
            "<input name='repeatelement#' desc='The XPath to an element that is repeated in the document (for example, /rss/channel/item).'/>" +
            "<input name='repeatmode' desc='The push mode.' values='ITEM,ARRAY' def='ITEM'/>" +
            "<output name='*' desc='The elements and the attributes found within each item element.' />" +
          "</rsb:info>";
      return val;
    }

    public void /* IOperation */ Execute(IExecutionContext context)
    {
      XmlReaderHandle doc = XmlHandleRegistry.GetReader(context, context.Ld("handle"));
      FormatCache map = ParseHelper.vp(context.NW(), "map:*");

      ItemList<string> rxs = new ItemList<string>();
      // With no repeatelement, or with an entry that passes ParseHelper.ak, the path "" is used,
      // so the map XPaths are evaluated as written. Any other entry adds all node paths that
      // SelectXPathNodes returns for it.
      if (context.NZ("repeatelement") > 0)
      {
        for (int c = 0; c < context.NZ("repeatelement"); ++c)
        {
          string s = ParseHelper.Iv(context.Rp("repeatelement", c), "");
          if (ParseHelper.ak(s))
          {
            rxs.Add("");
          }
          else
          {
            rxs.I(XmlHandleRegistry.SelectXPathNodes(doc, s));
          }
        }
      }
      else
      {
        rxs.Add("");
      }

      // raggymode is the flag that the item-mode branches test. The Describe default for
      // repeatmode is ITEM.
      bool raggymode = ParseHelper.Ir(ParseHelper.Iv(context.Ld("repeatmode"), "ITEM"), "ITEM");

      // Do one push per repeating element.
      for (int c1 = 0; c1 < rxs.S(); ++c1)
      {
        string rx = rxs.o(c1);

        // A trailing slash is added so the map XPath joins as a child step: /rss/channel/item plus
        // title gives /rss/channel/item/title. An empty rx is left unchanged, so the map XPath is
        // used on its own.
        if (!(ParseHelper.ak(rx) || rx.EndsWith("/")))
        {
          rx = rx + "/";
        }

        // Iterate the map.
        IResultCursor i = map.r();
        while (i.NT())
        {
          string k = (string)i.Nc();
          string val = (string)map.y(k);

          // Do a lookup.
          string out1 = XmlHandleRegistry.SelectXPathValue(doc, rx + val);

          // Lookup and push the item.
          if (raggymode)
          {
            // Write it directly using RE
            if (out1 != null)
            {
              context.RE(k, out1);
            }
          }
          else
          {
            // Array mode writes "" for a missing value at index c1, whereas item mode skips null
            // values. As a result, each attribute gets a value for every repeat element.
            context.sB(k, (out1 == null ? "" : out1), c1);
          }
        }

        // Only do the next if in item mode.
        if (raggymode)
        {
          context.Nv();
        }
      }

      // In array mode, do the next once here.
      if (!raggymode)
      {
        context.Nv();
      }
    }
  }
}
