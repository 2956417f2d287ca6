/*
 * Loads an XML string and selects nodes with an XPath evaluated from the document element. The
 * inner texts are joined by StringUtil.J with a separator that defaults to a comma. Any load or
 * XPath error is rethrown with the xpath appended.
 */
using System;
using System.IO;
using System.Xml;

namespace DataProvider
{
  internal class XmlExtractFunction : ScalarFunction
  {
    public XmlExtractFunction() : base("XML_EXTRACT", 0x10, 2, 3)
    {
    }

    public override object Evaluate(FormulaContext context, object[] args)
    {
      this.ValidateArguments(args);
      if (this.IsTrueValue(args[0]))
      {
        return null;
      }
      string xml = Functions.ReadString(args[0], null);
      string xpath = Functions.ReadString(args[1], null);
      string separator = ",";
      // The separator is read only when the call has the maximum argument count; a value that
      // StringUtil.vO flags keeps the comma.
      if (args.Length >= this.GetMaxArgs())
      {
        string value = Functions.ReadString(args[2], null);
        if (!StringUtil.vO(value))
        {
          separator = value;
        }
      }
      TypeMappingList values = new TypeMappingList();
      if (!StringUtil.vO(xpath))
      {
        try
        {
          XmlDocument document = new XmlDocument();
          // With both resolvers null, no external DTD or entity is fetched; with Namespaces off,
          // prefixed names are read as plain names.
          document.XmlResolver = null;
          using (XmlTextReader reader = new XmlTextReader(new StringReader(xml)))
          {
            reader.Namespaces = false;
            reader.XmlResolver = null;
            document.Load(reader);
          }
          foreach (XmlNode node in document.DocumentElement.SelectNodes(xpath))
          {
            values.Add(node.InnerText);
          }
        }
        catch (Exception exception)
        {
          throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("{0}  For xpath = {1}.", new object[] { StringUtil.xB(exception), xpath }), new object[0]);
        }
      }
      TypeMappingList wrapper = new TypeMappingList();
      wrapper.Add(values);
      return StringUtil.J(wrapper, separator, false, false);
    }
  }
}
