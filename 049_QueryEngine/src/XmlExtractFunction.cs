/*
 * Runs the XPath in the second argument against the XML text of the first and collects the inner
 * text of every matching node. An optional third argument replaces the comma separator. The result
 * is null when g flags the first argument. When StringUtil.yv returns true for the XPath, parsing
 * is skipped and an empty batch is passed on.
 */
namespace QueryEngine
{
	internal class XmlExtractFunction : FunctionBase
	{
		public XmlExtractFunction() : base("XML_EXTRACT", 16, 2, 3)
		{
		}
		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			this.L(args);
			object result;
			if (this.g(args[0]))
			{
				result = null;
			}
			else
			{
				string xml = FunctionBase.ValueCast.ToText(args[0], null);
				string xpath = FunctionBase.ValueCast.ToText(args[1], null);
				string separator = ",";
				// The third argument is read only when the argument count reaches om(); a
				// separator for which yv returns true keeps the comma.
				if (args.Length >= this.om())
				{
					string separatorArg = FunctionBase.ValueCast.ToText(args[2], null);
					if (!StringUtil.yv(separatorArg))
					{
						separator = separatorArg;
					}
				}
				CellBatch values = new CellBatch();
				if (!StringUtil.yv(xpath))
				{
					try
					{
						System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
						// With no resolver, loading does not fetch external DTDs or entities.
						xmlDocument.XmlResolver = null;
						xmlDocument.LoadXml(xml);
						System.Xml.XmlNode documentElement = xmlDocument.DocumentElement;
						// Relative paths are evaluated from the root element, so "item" matches
						// that element's children.
						System.Xml.XmlNodeList xmlNodeList = documentElement.SelectNodes(xpath);
						System.Collections.IEnumerator enumerator = xmlNodeList.GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								System.Xml.XmlNode xmlNode = (System.Xml.XmlNode)enumerator.Current;
								values.Add(xmlNode.InnerText);
							}
						}
						finally
						{
							System.IDisposable disposable = enumerator as System.IDisposable;
							if (disposable != null)
							{
								disposable.Dispose();
							}
						}
					}
					catch (System.Exception ex)
					{
						string fst = "Function";
						string snd = "{0}  For xpath = {1}.";
						object[] array = new object[2];
						array[0] = StringUtil.vb(ex);
						array[1] = xpath;
						throw ResourceMessages2.CreateException(fst, ResourceMessages2.FormatMessage(snd, array), new object[0]);
					}
				}
				// The values are nested in another batch and passed to StringUtil.SS with the
				// separator, whose string is the result.
				CellBatch batches = new CellBatch();
				batches.Add(values);
				string value = StringUtil.SS(batches, separator, false);
				result = value;
			}
			return result;
		}
	}
}
