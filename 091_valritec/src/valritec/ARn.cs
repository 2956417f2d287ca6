/*
 * Flattens XML text. The first parameter is an XPath, and the inner text of each selected node is
 * collected into an AhD. Any.R then joins them with the separator from the second parameter, a
 * comma by default. Without a parameter, or when Any.Rx(value) holds, nothing is parsed.
 */
using System;
using System.Xml;

namespace valritec
{
	// Converts an XML string to a flat string.
	internal class ARn : AnQ, gU
	{

		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "(xpath[, separator])]' desc='Uses the XPath to flatten an XML string. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><input name='xpath' desc='The XPath used to select the nodes. The value " + "of the nodes selected is output in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/><output desc='Result of adding the specified parameter value to the attribute value.'/></rsb:info>";
			return info;
		}

        public override string Jh(string value, string[] parameters)
		{
		    var values = new AhD();
		    var separator = ",";
		    if (!Any.Rx(value) && parameters.Length > 0)
			{
				if (parameters.Length > 1)
				{
					separator = parameters[1];
				}

				try {

                    var doc = new XmlDocument();
                    // A null resolver stops LoadXml from fetching external DTDs or entities during
                    // parsing.
                    doc.XmlResolver = null;
                    doc.LoadXml(value);
                    var root = doc.DocumentElement;
                    // The XPath is evaluated against the document element, so relative paths start
                    // at the root element.
                    var nodes = root.SelectNodes(parameters[0]);
                                                       
                    foreach (XmlNode node in nodes) 
                    {
                        values.Add(node.InnerText);
                    }

				} catch (Exception ex) 
				{

    				// Any failure, including malformed XML or an invalid XPath, becomes Anj with
    				// the XPath appended.
    				throw new Anj(Any.Qa(ex) + " For xpath = " + parameters[0]);
				}
			}

		    // The collected values are wrapped in a second AhD before Any.R joins them with
		    // separator and false.
		    var wrapper = new AhD();
            wrapper.Add(values);
		    var joined = Any.R(wrapper, separator, false);
		    var result = joined;
            return result;
		}
		public ARn()
		{
	}
    }
	
}
