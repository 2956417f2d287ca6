/*
 * Implements XML_EXTRACT by passing the XML text and the remaining arguments to the shared Urh
 * instance's Ge and returning its result.
 */
namespace dorvaTor {
    class UUr : AB, Al {
        private static Urh xmlExtractFormatter = new Urh();

        public string YB() {
            string info = "<rsb:info title='XML_EXTRACT(xml, xpath [, separator])' desc='Extracts an XML document using the specified XPath to flatten the XML. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='xml' desc='The XML document to extract.' required='true'/><input name='xpath' desc='The XPath used to select the nodes. The nodes selected will be returned in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. If this is not specified, the separator will be a comma.' default=','/><output desc='The result of adding the specified parameter value to the attribute value.' xsi:type='string'/></rsb:info>";
            return info;
        }


        public override string Yi(string[] values) {
            // At least two arguments are required, and count errors are reported under the name
            // FLATTENXML.
            if (values.Length < 2) {
                throw PJ.p("FLATTENXML", "You must set at least two parameters.");
            }

            // Everything after the XML, normally the XPath and an optional separator, is copied in
            // order into a new array, so ["<a/>", "/a", ";"] gives ["/a", ";"].
            string[] array = new string[values.Length - 1];
            for (int i = 1; i < values.Length; i++) {
                array[i - 1] = values[i];
            }
            string result = xmlExtractFormatter.Ge(values[0], array);


            return result;
        }
    }
}
