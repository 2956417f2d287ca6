/*
 * Flattens XML in the attribute value: an XPath from the first parameter selects nodes, and their
 * inner text is joined with a separator. The separator is a comma unless a second parameter gives
 * one. Empty input or a missing XPath gives an empty list to Utils.join.
 */
using System;
using System.Xml;

namespace rro150C {
  class FSFormatter_XPathToText : FSFormatter_NoAttr, iRIFormatterInformation {
    public string Get() {
      return "<rsb:info title='[rss:attr | " + Utils.getName(this) + "(xpath[, separator])]' desc='Uses the XPath"
              + " to flatten an XML string. A comma is used to separate the outputs by default, but this can"
              + " be changed by specifying the third parameter.'><input name='xpath' desc='The XPath used to select the nodes. The value of the nodes selected is output in a token-separated list.' required='true'/>"
              + "<input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/>"
              + "<output desc='Result of adding the specified parameter value to the attribute value.'/>"
              + "</rsb:info>";
    }

    public override string Save(string val, string[] parameters) {

      ValueList sb = new ValueList();
      string separator = ",";

      // Both a value and an XPath are needed; otherwise loading and selection are skipped and the
      // empty list goes on to the join.
      if (! Utils.isNullOrEmpty(val) && parameters.Length > 0) {
        if (parameters.Length > 1) {
          separator = parameters[1];
        }
        try {
          XmlDocument xDoc = new XmlDocument();
          xDoc.LoadXml(val);
          XmlNode root = xDoc.DocumentElement;
          // The XPath is evaluated with the document element as its context, so relative paths
          // start at the root element.
          XmlNodeList node = root.SelectNodes(parameters[0]);

          foreach (XmlNode nd in node) {
           // InnerText joins all descendant text, so for "<r><i>a<b>c</b></i></r>" with the XPath
           // "i" the item is "ac".
           sb.Add(nd.InnerText);
          }
        } catch (Exception e) {
          // Load and XPath errors are rethrown as RIException with the XPath that failed added to
          // the message.
          throw new RIException(Utils.getExtendedException(e) + " For xpath = " + parameters[0]);
        }
      }

      ValueList sb2 = new ValueList();
      sb2.Add(sb);

      return Utils.join(sb2, separator, false);
    }
  }
}
