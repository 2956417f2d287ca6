/*
 * Keeps nine Reporter objects and an integer counter. ResetAll calls A on each Reporter and sets
 * the counter to zero, while each getter returns the string produced by D on its own Reporter.
 * Clone yields a shallow copy that reuses the same Reporter objects.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlTypes;

namespace DataProviderCore
{
  internal sealed class ReportBuilder : ICloneable
  {
    /// <summary>
    /// Set to zero only by ResetAll and read by GetInvokeCount.
    /// </summary>
    private int invokeCount;

    /// <summary>
    /// Calls A once on each of the nine Reporter fields, in an order different from their
    /// declaration.
    /// </summary>
    public void ResetAll()
    {
      name.A();
      title.A();
      summary.A();
      detail.A();
      invokeCount = 0;
      author.A();
      category.A();
      source.A();
      footer.A();
      header.A();
    }

    /// <summary>
    /// Calls D each time it is invoked, without caching the string.
    /// </summary>
    public string GetName()
    {
      string value = name.D();
      return value;
    }

    public string GetTitle()
    {
      string value = title.D();
      return value;
    }

    public string GetSummary()
    {
      string value = summary.D();
      return value;
    }

    public string GetDetail()
    {
      string value = detail.D();
      return value;
    }

    public int GetInvokeCount()
    {
      int value = invokeCount;
      return value;
    }

    public string GetAuthor()
    {
      string value = author.D();
      return value;
    }

    public string GetCategory()
    {
      string value = category.D();
      return value;
    }

    public string GetSource()
    {
      string value = source.D();
      return value;
    }

    public string GetFooter()
    {
      string value = footer.D();
      return value;
    }

    public string GetHeader()
    {
      string value = header.D();
      return value;
    }

    public object Clone()
    {
      // MemberwiseClone copies the value of invokeCount but shares every Reporter reference, so
      // both objects work on the same Reporters.
      object result = MemberwiseClone();
      return result;
    }

    /// <summary>
    /// These initializers run for each new instance, so separately constructed builders never share
    /// Reporters.
    /// </summary>
    private Reporter name = new Reporter();

    private Reporter title = new Reporter();

    private Reporter summary = new Reporter();

    private Reporter detail = new Reporter();

    private Reporter author = new Reporter();

    private Reporter category = new Reporter();

    private Reporter source = new Reporter();

    private Reporter footer = new Reporter();

    private Reporter header = new Reporter();
  }
}
