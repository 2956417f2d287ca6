/*
 * Flattens an XML document through an XPath by delegating to a shared JuJ instance; Info returns
 * the descriptor.
 */
using System;
using MelmeTro;

namespace dwo240f {
	class DNN : DMq, RSBFormatter {

		public string Info() {
			string info="<rsb:info title='XML_EXTRACT(xml, xpath [, separator])' desc='"+
					  	"Extracts an XML document using the specified XPath to flatten the XML."+
					  	" A comma is used to separate the outputs by default, but this can be"+
					  	" changed by specifying the third parameter."+
					  	"'>" +
					  	"<ns prefix=SqlString \t" + "name=http://www.melmetro.com/formatters/string />" +
					  	"<input name='xml' desc='The XML document to extract.' required='true'/>" +
					  	"<input name='xpath' desc='The XPath used to select the nodes. The nodes"
								+" selected will be returned in a token-separated list."
								+"' required='true'/>" +
					  	"<input name='separator' desc='The optional token used to separate"
								+" the items in the flattened response. If this is not specified,"
								+" the separator will be a comma.' default=','/>" +
					  	"<output desc='The result of adding the specified parameter value to" +
						" the attribute value.' xsi:type='string'/>" +
					  "</rsb:info>";
			return info;
		}

        /// <summary>
        /// At least two arguments are required, and errors are reported under the label FLATTENXML.
        /// Every argument after the first is shifted into b, so for (xml, "/a/b", ";") JuJ receives
        /// the XML text and {"/a/b", ";"}. A missing separator simply leaves b with one element.
        /// </summary>
        public override String Mr(string[] a) {
			if (a.Length < 2) {
	 			throw DuB.c("FLATTENXML", "You must set at least two parameters.");
			}

	 		string[] b = new string[a.Length-1];
	 		for (int i = 1; i < a.Length; i++) {
	 			b[i-1] = a[i];
	 		}

			string str = formatter.Format(a[0], b);
			return str;
		}

        /// <summary>
        /// Static, so one JuJ instance serves all calls.
        /// </summary>
        private static JuJ formatter = new JuJ();
	}
}
