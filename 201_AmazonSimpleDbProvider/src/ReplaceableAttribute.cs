/*
 * Holds one attribute's name, value and replace flag, with getters and setters over its buffers.
 * Clone builds a new instance from the current text and flag.
 */
using System;

namespace AmazonSimpleDbProvider
{

internal sealed class ReplaceableAttribute : System.ICloneable
{
  private bool replace;
  private StringBuffer name;
  private StringBuffer value;

  public ReplaceableAttribute()
  {
    replace = false;
    name = new StringBuffer();
    value = new StringBuffer();
  }

  /// <summary>
  /// Only the name is filled; the value buffer stays empty and replace stays false.
  /// </summary>
  public ReplaceableAttribute(string attributeName)
  {
    replace = false;
    name = new StringBuffer();
    value = new StringBuffer();
    name.h(attributeName);
  }

  /// <summary>
  /// replaceValue is stored as given. PutAttributes and BatchPutAttributes emit a Replace entry
  /// only when this flag is true.
  /// </summary>
  public ReplaceableAttribute(string attributeName, string attributeValue, bool replaceValue)
  {
    replace = replaceValue;
    name = new StringBuffer();
    value = new StringBuffer();
    name.h(attributeName);
    value.h(attributeValue);
  }

  public string GetName()
  {
    string result = name.P();
    return result;
  }

  public bool IsReplace()
  {
    bool result = replace;
    return result;
  }

  public string GetValue()
  {
    string result = value.P();
    return result;
  }

  public void SetName(string attributeName)
  {
    name.h(attributeName);
  }

  public void SetReplace(bool replaceValue)
  {
    replace = replaceValue;
  }

  public void SetValue(string attributeValue)
  {
    value.h(attributeValue);
  }

  /// <summary>
  /// The clone gets its own name and value buffers holding copies of the original's text.
  /// </summary>
  public object Clone()
  {
    object name = new ReplaceableAttribute(GetName(), GetValue(), replace);
    return name;
  }
}

}
