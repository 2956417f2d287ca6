/*
 * Parses the attribute value as XML, runs the first parameter as an XPath from the document
 * element, and collects the inner text of every selected node. The texts go into a UBW, which is
 * wrapped in a second UBW and handed to Uni.y together with the separator.
 */
using dorvaTor;
using System;
using System.Xml;

namespace dorvaTor
{
  class Urh : UnP, Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "(xpath[, separator])]' desc='Uses the XPath to flatten an XML string. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'>" +
           "<input name='xpath' desc='The XPath used to select the nodes. The value of the nodes selected is output in a token-separated list.' required='true'/>" +
           "<input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/>" +
           "<output desc='Result of adding the specified parameter value to the attribute value.'/>" +
           "</rsb:info>";
      return res;
    }

    public override String Ge(String a, String[] b)
    {
      UBW nodevals = new UBW();
      String separator = ",";
      // With no XPath parameter, or when Uni.MB reports true for the value, parsing is skipped and
      // an empty collection reaches Uni.y.
      if (!Uni.MB(a) && b.Length > 0)
      {
        //if a second argument is passed, it will be used as the separator.
        if (b.Length > 1)
          separator = b[1];
        try
        {
          XmlDocument xd = new XmlDocument();
          // A null resolver stops LoadXml from fetching external DTDs or entities that the
          // document refers to.
          xd.XmlResolver = null;
          xd.LoadXml(a);
          XmlNode root = xd.DocumentElement;

          // A relative path is evaluated from the root element. For <r><i>a</i><i>b</i></r>, the
          // XPath "i" selects both i elements and collects "a" and "b".
          XmlNodeList xnl = root.SelectNodes(b[0]);
          foreach (XmlNode xn in xnl)
            nodevals.Add(xn.InnerText);
        }
        catch (System.Exception ex)
        {
           throw new UnQ(Uni.lP(ex) + " For xpath = " + b[0]);
        }
      }
      UBW singlevalue = new UBW();
      singlevalue.Add(nodevals);
      string res = Uni.y(singlevalue, separator, false);
      return res;
    }
  }
}
