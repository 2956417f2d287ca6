namespace valritec
{
	/// <summary>
	/// This class is the implementation of the XML_EXTRACT(xml, xpath [, separator]) primitive
	/// <para />&lt;rsb:info title='XML_EXTRACT(xml, xpath [, separator])' desc='Extracts an XML document using the specified XPath to flatten the XML. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'&gt;
	/// &lt;ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='xml' desc='The XML document to extract.' required='true'/&gt;
	/// &lt;input name='xpath' desc='The XPath used to select the nodes. The nodes selected will be returned in a token-separated list.' required='true'/&gt;
	/// &lt;input name='separator' desc='The optional token used to separate the items in the flattened response. If this is not specified, the separator will be a comma.' default=','/&gt;
	/// &lt;output desc='The result of adding the specified parameter value to the attribute value.' xsi:type='string'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAR : gh, gU
	{
		/// <summary>
		/// One XML formatter is shared by every call, because it is static.
		/// </summary>
		private static ARn xmlExtractFormatter = new ARn();
		public string fz()
		{
			// Descriptor text for XML_EXTRACT, with a comma as the default separator.
			string result = "<rsb:info title='XML_EXTRACT(xml, xpath [, separator])' desc='Extracts an XML document using the specified XPath to flatten the XML. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='xml' desc='The XML document to extract.' required='true'/><input name='xpath' desc='The XPath used to select the nodes. The nodes selected will be returned in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. If this is not specified, the separator will be a comma.' default=','/><output desc='The result of adding the specified parameter value to the attribute value.' xsi:type='string'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			// At least the XML and the XPath are required. The error is reported under the name
			// FLATTENXML.
			if (args.Length < 2)
			{
				throw Fj.o("FLATTENXML", "You must set at least two parameters.");
			}
			// Every argument after the XML is passed to the formatter in order: the XPath first,
			// then the separator if one was given.
			string[] array = new string[args.Length - 1];
			for (int i = 1; i < args.Length; i++)
			{
				array[i - 1] = args[i];
			}
			return xmlExtractFormatter.Jh(args[0], array);
		}
	}
}
