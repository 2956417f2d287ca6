/*
 * Declares value-conversion contracts and several small single-purpose interfaces. IValueConverter
 * and IValueReader are public; the rest are internal. Each IValueConverter method takes the raw
 * object and a fallback of the returned type, and ICompilationContext.GetConverter hands out this
 * interface. IValueReader works from text with a type code and scale.
 */
using System.Collections.Generic;
using System.Text;

namespace DataProvider
{
  public interface IValueConverter
  {
    string ReadString(object value, string defaultValue);
    long ReadLong(object value, long defaultValue);
    int ReadInt(object value, int defaultValue);
    short ToInt16(object value, short defaultValue);
    byte ReadByte(object value, byte defaultValue);
    /// <summary>
    /// Besides the fallback, takes the Encoding for the byte form.
    /// </summary>
    byte[] ToBinaryWithEncoding(object value, Encoding encoding, byte[] defaultValue);
    bool ReadBool(object value, bool defaultValue);
    double ReadDouble(object value, double defaultValue);
    float ToSingle(object value, float defaultValue);
    decimal ToDecimal(object value, decimal defaultValue);
    DateTimeParser ToDate(object value, DateTimeParser defaultValue);
    /// <summary>
    /// Returns object, so the target is chosen through the type and scale arguments and the caller
    /// casts the result.
    /// </summary>
    object ConvertTo(object value, int type, int scale, object defaultValue);
  }

  public interface IValueReader
  {
    object ReadObject(string text, int type, int scale);
    /// <summary>
    /// Takes the same text, type and scale inputs as ReadObject, plus a strict flag.
    /// </summary>
    object ConvertCore(string text, int type, int scale, bool strict);
    string ToText(object value);
    string FormatWithPattern(object value, string pattern);
  }

  internal interface IProvider2
  {
    EvdeFenStatement GetProviderValue();
  }

  internal interface IValueProvider
  {
    object GetValueAt(int row, int column);
  }

  internal interface IItemCollector
  {
    List<ErrorInfo> GetItems();
    void Flush();
  }

  internal interface IValueResolver
  {
    string ResolveName(string name);
    string[] GetNames();
  }

  internal interface ICounter
  {
    int NextValue();
  }

  internal interface ICountable
  {
    int GetTotal();
  }

  internal interface IResettable2
  {
    void Reset();
  }

  internal interface IIdentified
  {
    string GetIdentifier();
    void Accept(RequestContext context);
  }

  internal interface IPrinter
  {
    void Print(string text);
  }

  internal interface INameProvider
  {
    string GetNameText();
  }

  internal interface IPathResolver
  {
    string ResolvePath(string[] parts, string[] defaults);
    string GetRootName();
  }
}
