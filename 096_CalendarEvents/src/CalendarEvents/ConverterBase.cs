/*
 * Keeps an attribute-mode flag that changes how nodes are replaced and how they are tested for
 * content. It also offers two static helpers that copy a StringMap into a new one, passing every
 * key through ToLower. Subclasses set the flag, and CreateNodeWithKey and HasValues follow it.
 */
namespace CalendarEvents
{
  internal class ConverterBase
  {
    /// <summary>
    /// False unless SetAttributeMode changes it. CreateNodeWithKey and HasValues read it on every
    /// call, so changing it during a conversion affects the next node they handle.
    /// </summary>
    private bool attributeMode = false;
    public ConverterBase ()
    {
    }
    protected internal void SetAttributeMode (bool value)
    {
      attributeMode = value;
    }
    protected internal bool GetAttributeMode ()
    {
      bool result = attributeMode;
      return result;
    }
    /// <summary>
    /// Returns a new StringMap instead of changing source. ToLower without arguments follows the
    /// current culture.
    /// </summary>
    protected internal static StringMap<string, XmlBuilder> LowercaseKeys (StringMap<string, XmlBuilder> source)
    {
      StringMap<string, XmlBuilder> lowered = new StringMap<string, XmlBuilder> ();
      KeyEnumerator keys = source.s ();
      while (keys.kM ())
      {
        string key = (string) keys.kU ();
        lowered.O (key.ToLower (), source.A (key));
      }
      return lowered;
    }
    protected internal static StringMap<string, ValueList<string>> LowercaseListKeys (StringMap<string, ValueList<string>> source)
    {
      StringMap<string, ValueList<string>> lowered = new StringMap<string, ValueList<string>> ();
      KeyEnumerator keys = source.s ();
      while (keys.kM ())
      {
        string key = (string) keys.kU ();
        lowered.O (key.ToLower (), source.A (key));
      }
      return lowered;
    }
    /// <summary>
    /// The key index has to be read from the old node before node is overwritten with factory.kS().
    /// In attribute mode it is then set on the new node along with UseVectorItem(true). Otherwise
    /// the new node is returned as the factory made it.
    /// </summary>
    protected internal AttributeItemBase CreateNodeWithKey (ContactWriter factory, AttributeItemBase node)
    {
      ConnectionStringReader keyIndex = null;
      if (attributeMode)
      {
        keyIndex = (ConnectionStringReader) node.GetKeyIndex ();
      }
      node = factory.kS ();
      if (attributeMode)
      {
        node.UseVectorItem (true);
        node.SetKeyIndex (keyIndex);
      }
      return node;
    }
    /// <summary>
    /// In attribute mode, content means node.GetValues() gives values.i() above zero. Otherwise it
    /// means ListAttrs() returns a non-empty array.
    /// </summary>
    protected internal bool HasValues (AttributeItemBase node)
    {
      bool result = false;
      if (attributeMode)
      {
        ItemList2 values = (ItemList2) node.GetValues ();
        if (values.i () > 0)
        {
          result = true;
        }
      } else
      {
        if (node.ListAttrs ().Length > 0)
        {
          result = true;
        }
      }
      return result;
    }
  }
}
