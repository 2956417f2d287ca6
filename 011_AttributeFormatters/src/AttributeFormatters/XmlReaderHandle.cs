/*
 * Returns o(i) for the first of V() indexes whose a(i) NameMatcher.S matches with name, or null.
 */
namespace AttributeFormatters
{
  internal class XmlReaderHandle : IXmlSource, IXmlReaderBase
  {
    public string SelectFirstMatch(string name)
    {
      if (ParseHelper.ak(name))
      {
        return null;
      }
      int count = V();
      for (int i = 0; i < count; i++)
      {
        if (NameMatcher.S(name, a(i)))
        {
          return this.o(i);
        }
      }
      return null;
    }
  }
}
