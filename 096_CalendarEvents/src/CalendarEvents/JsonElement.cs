/*
 * Models one node of a JSON tree: a name, a string value, a type code from 0 to 5 and a child
 * list. WriteTo renders the node and recurses into each child. The name "Row" and the type code
 * together choose between "[" and "{" brackets, an unnamed leaf is written as a bare value, and
 * the name "~empty~" stands for an empty key. The main constructor, SetElementName and AddChild
 * throw ServiceException when StringUtil2.LC holds for the name and children are involved.
 */
namespace CalendarEvents
{
  internal class JsonElement
  {
    /// <summary>
    /// Valid codes run from 0 to 5, the range SetElementType checks. The constructors without a
    /// type argument use TypeObjectDefault.
    /// </summary>
    public static int TypeUnset = 0;
    public static int TypeString = 1;
    public static int TypeBoolean = 2;
    public static int TypeObjectDefault = 3;
    public static int TypeObject = 4;
    public static int TypeArray = 5;
    private string elementName;
    private string elementValue;
    private int elementType;
    private ItemList2 children;
    public JsonElement () : this (null, null, TypeObjectDefault, null)
    {
    }
    public JsonElement (string name, string value) : this (name, value, TypeObjectDefault, null)
    {
    }
    public JsonElement (string name, string value, int type) : this (name, value, type, null)
    {
    }
    public JsonElement (string name, int type, ItemList2 childList) : this (name, null, type, childList)
    {
    }
    /// <summary>
    /// SetElementName runs while children is still null, so its own check is skipped and a name for
    /// which StringUtil2.LC holds is stored as "". The check is made here instead, and it fails
    /// only when childList.i() is above zero. Without a list, a new empty ItemList2 is made.
    /// </summary>
    public JsonElement (string name, string value, int type, ItemList2 childList)
    {
      SetElementName (name);
      SetValue (value);
      this.SetElementType (type);
      if (childList == null)
      {
        children = new ItemList2 ();
      } else
      {
        if (StringUtil2.LC (name) && childList.i () > 0)
        {
          throw new ServiceException ("JsonElement Error", "You must specify an element name.");
        }
        children = childList;
      }
    }
    public string GetElementName ()
    {
      string name = elementName;
      return name;
    }
    /// <summary>
    /// After construction children is never null. From then on, a name for which StringUtil2.LC
    /// holds throws instead of being stored as "".
    /// </summary>
    public void SetElementName (string name)
    {
      if (children != null && StringUtil2.LC (name))
      {
        throw new ServiceException ("JsonElement Error", "You must specify an element name.");
      }
      if (StringUtil2.LC (name))
      {
        elementName = "";
      } else
      {
        elementName = name;
      }
    }
    public string GetValue ()
    {
      string value = elementValue;
      return value;
    }
    /// <summary>
    /// An unset type with a value for which LC is false goes through StringUtil2.Lb. An empty
    /// string of unset or default-object type becomes the two characters "". Any other case returns
    /// the stored value, so a null value of another type stays null.
    /// </summary>
    public string GetFormattedValue ()
    {
      string formatted;
      if (this.elementType == TypeUnset && ! StringUtil2.LC (elementValue))
      {
        formatted = StringUtil2.Lb (elementValue);
      } else
      {
        if ((this.elementType == TypeUnset || this.elementType == TypeObjectDefault) && "".Equals (elementValue))
        {
          formatted = "\"\"";
        } else
        {
          formatted = elementValue;
        }
      }
      return formatted;
    }
    public void SetValue (string value)
    {
      elementValue = value;
    }
    public int GetElementType ()
    {
      int type = this.elementType;
      return type;
    }
    /// <summary>
    /// Out-of-range codes throw before the field changes, so the previous type is kept.
    /// </summary>
    public void SetElementType (int type)
    {
      if (type < 0 || type > 5)
      {
        throw new ServiceException ("JsonElement Error", "Invalid JsonElement type.");
      }
      this.elementType = type;
    }
    public ItemList2 GetChildren ()
    {
      ItemList2 list = children;
      return list;
    }
    public JsonElement GetChild (int index)
    {
      JsonElement child = (JsonElement) children.x (index);
      return child;
    }
    /// <summary>
    /// Only this element's name is checked; the child is added as given.
    /// </summary>
    public void AddChild (JsonElement child)
    {
      if (StringUtil2.LC (elementName))
      {
        throw new ServiceException ("JsonElement Error", "You must specify an element name when adding children.");
      }
      this.GetChildren ().Add (child);
    }
    public void ClearChildren ()
    {
      this.GetChildren ().Clear ();
    }
    /// <summary>
    /// When pretty is true, indent prefixes this element's lines, each child level adds two spaces,
    /// and the line break is "\r\n". When pretty is false, children get an empty indent and no
    /// break is written. The break comes first only when output.L() is above zero, so the outermost
    /// element starts without one.
    /// </summary>
    public void WriteTo (string indent, XmlBuilder output, bool pretty)
    {
      bool hasChildren = this.GetChildren ().i () > 0;
      string newLine = pretty ? "\r\n" : "";
      if (output.L () > 0)
      {
        output.XG (newLine);
      }
      // An unnamed leaf is a bare value, quoted only when its type is unset, and then escaped as
      // a named one is.
      if (! hasChildren && StringUtil2.LC (GetElementName ()))
      {
        output.XG (indent);
        if (this.GetElementType () == TypeUnset && ! StringUtil2.LC (elementValue))
        {
          output.XG (GetFormattedValue ());
        } else
        {
          if (this.GetElementType () == TypeUnset)
          {
            output.XG ("\"");
          }
          output.XG (GetValue ());
          if (this.GetElementType () == TypeUnset)
          {
            output.XG ("\"");
          }
        }
      } else
      {
        // A "Row" writes no key. It opens "[" when its first child is also a "Row", and "{" when
        // it is TypeObject. Otherwise, in pretty mode, it calls OptionMatcher.L on indent with 2
        // and output.r with output.L() minus 2.
        if (GetElementName ().Equals ("Row"))
        {
          if (hasChildren && GetChild (0).GetElementName ().Equals ("Row"))
          {
            output.XG (indent).XG ("[");
          } else if (this.GetElementType () == TypeObject)
          {
            output.XG (indent).XG ("{");
          } else if (pretty)
          {
            indent = OptionMatcher.L (indent, 2);
            output.r (output.L () - 2);
          }
        } else
        {
          // The key is written only when output.L() is above zero, so the outermost element gets
          // just its bracket. The name "~empty~" produces an empty key, "":.
          if (output.L () > 0)
          {
            output.XG (indent).XG ("\"");
            if (! GetElementName ().Equals ("~empty~"))
            {
              output.XG (GetElementName ());
            }
            output.XG ("\":");
            if (pretty)
            {
              output.XG (" ");
            }
          }
          // The same bracket tests are repeated when closing below, so both places must change
          // together. An object whose value starts with '{' gets no added brace unless
          // StringUtil2.LC holds for the value.
          if ((this.GetElementType () == TypeArray && StringUtil2.LC (elementValue)) || (this.GetElementType () != TypeObject && (hasChildren && GetChild (0).GetElementName ().Equals ("Row"))))
          {
            output.XG ("[");
          } else if ((this.GetElementType () == TypeObject && (StringUtil2.LC (GetValue ()) || GetValue ().IndexOf ('{') != 0)) || hasChildren)
          {
            output.XG ("{");
          }
        }
        // A leaf writes its formatted value and then closes what was opened above. Example: a
        // TypeObject named x with value {}, written after other text and with LC false for it,
        // gives "x":{}. No braces are added because '{' is at index 0 and '}' is at the last
        // index, 1.
        if (! hasChildren)
        {
          if (elementValue != null)
          {
            output.XG (GetFormattedValue ());
          }
          if (this.GetElementType () == TypeArray && StringUtil2.LC (elementValue))
          {
            output.XG ("]");
          } else if (this.GetElementType () == TypeObject && (StringUtil2.LC (GetValue ()) || GetValue ().LastIndexOf ('}') != GetValue ().Length - 1))
          {
            output.XG ("}");
          }
        } else
        {
          // Commas go between children. Each child writes its own leading break, since output.L()
          // is above zero by then.
          for (int index = 0; index < this.GetChildren ().i (); index++)
          {
            if (index > 0)
            {
              output.XG (",");
            }
            if (! pretty)
            {
              GetChild (index).WriteTo ("", output, pretty);
            } else
            {
              GetChild (index).WriteTo (indent + "  ", output, pretty);
            }
          }
          // Mirrors the opening choice, on a new line at this element's indent. A "Row" that
          // opened neither bracket closes neither.
          if (GetElementName ().Equals ("Row"))
          {
            if (hasChildren && GetChild (0).GetElementName ().Equals ("Row"))
            {
              output.XG (newLine).XG (indent).XG ("]");
            } else if (this.GetElementType () == TypeObject)
            {
              output.XG (newLine).XG (indent).XG ("}");
            }
          } else
          {
            if ((this.GetElementType () == TypeArray && StringUtil2.LC (elementValue)) || (this.GetElementType () != TypeObject && (hasChildren && GetChild (0).GetElementName ().Equals ("Row"))))
            {
              output.XG (newLine).XG (indent).XG ("]");
            } else if (this.GetElementType () == TypeObject || hasChildren)
            {
              output.XG (newLine).XG (indent).XG ("}");
            }
          }
        }
      }
    }
  }
}
