using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml;

using EvdeFen.Sql;

namespace QueryRewriting
{
	/*
      Returns the inner text of the nodes that the xpath expression selects, for example:

          SELECT XML_Extract(column_name,'//CustomerDesc[OccupationDescription="Professional" and IncomeRange="50,000-59,999"]')

         also there is an optional parameter where you can specify a delimiter for the results. By default comma is used for delimiting the results. Suppose you need to specify space as the delimiter, the query will look like

         SELECT XML_Extract(column_name,'//CustomerDesc[OccupationDescription="Professional" and IncomeRange="50,000-59,999"]', ' ')

     The default delimiter value is comma
	 */
	class XmlExtractFunction : ScalarFunctionBase
	{
		public XmlExtractFunction()
			: base("XML_EXTRACT", 0x10, 2, 3)
		{

		}

		/// <summary>
		/// Returns the inner text of each node that the XPath selects, joined by the delimiter. The
		/// delimiter is a comma by default.
		/// </summary>
		public override object Invoke(ProviderContext context, object[] args)
		{
			ValidateArguments(args);
			object result;
			if (IsNullOrDefault(args[0]))
			{
				result = null;
			}
			else
			{
				string xmlStr = Converter.ConvertToText(args[0], null);
				string exp = Converter.ConvertToText(args[1], null);
				string delimiter = ",";
				if (args.Length >= this.GetPosition())
				{
					string temp = Converter.ConvertToText(args[2], null);
					// A third argument that matches StringUtil2.CZ keeps the comma.
					if (!StringUtil2.CZ(temp))
					{
						delimiter = temp;
					}
				}
				RowValues list = new RowValues();
				// An expression that matches StringUtil2.CZ skips parsing, so the result is built
				// from an empty list.
				if (!StringUtil2.CZ(exp))
				{
					try
					{
						XmlDocument document = new XmlDocument();
						// A null XmlResolver on both the document and the reader stops the loader
						// from fetching external DTDs or entities.
						document.XmlResolver = null;
						StringReader input = new StringReader(xmlStr);
						using (XmlTextReader reader = new XmlTextReader(input))
						{
							// With namespaces off, prefixed names are read as plain names. XPath
							// can then match them without a namespace manager.
							reader.Namespaces = false;
							reader.XmlResolver = null;
							document.Load(reader);
						}
						document.XmlResolver = null;
						XmlNode documentElement = document.DocumentElement;
						// The XPath runs from the root element, not the document node. Absolute
						// paths such as //name still search the whole document.
						XmlNodeList nodes = documentElement.SelectNodes(exp);
						System.Collections.IEnumerator enumerator = nodes.GetEnumerator();
						while (enumerator.MoveNext())
						{
							XmlNode current = (XmlNode)enumerator.Current;
							list.Add(current.InnerText);
						}
					}
					catch (Exception exception)
					{
						throw ErrorFactory2.S("Function", ErrorFactory2.l("{0}  For xpath = {1}.", new object[] { StringUtil2.xq(exception), exp }), new object[0]);
					}
				}
				RowValues container = new RowValues();
				// The list is wrapped in an outer container before it is joined with the
				// delimiter.
				container.Add(list);
				result = StringUtil2.YY(container, delimiter, false, false);
			}
			return result;
		}
	}
}
