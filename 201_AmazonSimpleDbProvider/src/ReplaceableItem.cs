/*
 * Models one item as a name plus a growable list of ReplaceableAttribute objects reached through a
 * cursor. The per-attribute getters and setters all act on the attribute at currentIndex, which
 * must point inside the list before they are called.
 */
using System;

namespace AmazonSimpleDbProvider
{

internal sealed class ReplaceableItem : System.ICloneable
{
  private int currentIndex;
  private ObjectList attributes;
  private StringBuffer itemName;

  public ReplaceableItem()
  {
    currentIndex = 0;
    attributes = new ObjectList();
    itemName = new StringBuffer();
  }

  public string GetItemName()
  {
    string name = itemName.P();
    return name;
  }

  public void SetItemName(string value)
  {
    itemName.h(value);
  }

  public int GetAttributeCount()
  {
    int name = attributes.C();
    return name;
  }

  public string GetAttributeName()
  {
    ReplaceableAttribute  attribute = (ReplaceableAttribute) attributes.b(currentIndex);
    string name2 = attribute.GetName();
    return name2;
  }

  public string GetAttributeValue()
  {
    ReplaceableAttribute  attribute = (ReplaceableAttribute) attributes.b(currentIndex);
    string name2 = attribute.GetValue();
    return name2;
  }

  public bool IsReplaceAttribute()
  {
    ReplaceableAttribute  attribute = (ReplaceableAttribute) attributes.b(currentIndex);
    bool name2 = attribute.IsReplace();
    return name2;
  }

  public void SetCurrentIndex(int index)
  {
    currentIndex = index;
  }

  public void SetAttributeName(string value)
  {
    ReplaceableAttribute  attribute = (ReplaceableAttribute) attributes.b(currentIndex);
    attribute.SetName(value);
  }

  public void SetAttributeValue(string value)
  {
    ReplaceableAttribute  attribute = (ReplaceableAttribute) attributes.b(currentIndex);
    attribute.SetValue(value);
  }

  public void SetAttributeReplace(bool value)
  {
    ReplaceableAttribute  attribute = (ReplaceableAttribute) attributes.b(currentIndex);
    attribute.SetReplace(value);
  }

  /// <summary>
  /// Pads the list with empty attributes up to count and then passes count to f. For example, with
  /// 2 attributes and count 3, one empty attribute is appended.
  /// </summary>
  public void EnsureAttributeCount(int count)
  {
    while (attributes.C() < count)
    {
      attributes.Add(new ReplaceableAttribute());
    }
    attributes.f(count);
  }

  /// <summary>
  /// Grows the list by one and moves the cursor to the new last slot, so the SetAttributeName and
  /// SetAttributeValue calls that follow fill it, as SelectItems does.
  /// </summary>
  public void AddAttribute()
  {
    EnsureAttributeCount(attributes.C() + 1);
    currentIndex = attributes.C() - 1;
  }

  /// <summary>
  /// MemberwiseClone is shallow: the copy shares the same attribute list and name buffer with the
  /// original.
  /// </summary>
  public object Clone()
  {
    object name = MemberwiseClone();
    return name;
  }
}

}
