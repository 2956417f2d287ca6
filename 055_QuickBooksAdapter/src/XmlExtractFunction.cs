/*
 * Implements XML_EXTRACT. The first argument is the XML text, and every later argument is copied
 * into a separate array. The XPath and the optional separator therefore reach a shared
 * XmlExtractFormatter as one parameter list.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {
internal class XmlExtractFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='XML_EXTRACT(xml, xpath [, separator])' desc='Extracts an XML document using the specified XPath to flatten the XML. A comma is used to separate the outputs " +
                      "by default, but this can be changed by specifying the " +
                      "third parameter.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='xml' desc='The XML document to extract.' required='true'/><input name='xpath' desc='The XPath used to select the nodes. The nodes selected will be returned in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. If this is not specified, the separator will be a comma.' default=','/><output " +
                      "desc='The result of adding the specified parameter value to the attribute value.' xsi:type='string'/></rsb:info>";
        return info;
    }
    public override String Evaluate(String[] args) {
        // At least the XML and the XPath are required; this error is raised under the name
        // FLATTENXML.
        if (args.Length < 2) {
          throw FunctionErrors.Create("FLATTENXML", "You must set at least two parameters.");
        }

        // Get the arguments.
        String[] extraArgs = new String[args.Length - 1];
        // Shifts the arguments down by one: for ["<a><b/></a>", "/a/b", ";"], extraArgs becomes
        // ["/a/b", ";"]. No upper limit is enforced, so any further arguments are passed along
        // too.
        for (int i = 1; i < args.Length; i++) {
          extraArgs[i - 1] = args[i];
        }

        // Return the result.
        String retval;
        retval = newv.Format(args[0], extraArgs);
        return retval;
    }
    /// <summary>
    /// Static, so one formatter serves every call. No default separator is inserted here, so a
    /// two-argument call passes a one-element list.
    /// </summary>
    private static XmlExtractFormatter newv = new XmlExtractFormatter();
}
}
