/*
 * Console writer that formats each item into text rows and, after every item, writes them as bytes
 * to context.bkg. HG picks layout and width before items arrive. Kz resets the line buffers, fills
 * them in FormatItem and writes the header only with the first item. Layout 0 prints name : value
 * blocks, while layout 1 prints fixed-width columns chosen from the first item.
 */
using System;

namespace dxo150O;

internal sealed class LVN : LxW, LxN
{
  /// <summary>
  /// Column width in characters; HG can change it but never sets it below 10.
  /// </summary>
  private int columnWidth = 20;
  /// <summary>
  /// 0 gives left-aligned blocks, 1 gives right-aligned columns.
  /// </summary>
  private int layout = 0;
  private int columnCount = 0;
  /// <summary>
  /// Column names are fixed by the first item in layout 1, and later items print only these.
  /// </summary>
  private LGY columns = (LGY) null;
  private LNm output = new LNm();
  private int itemCount = 0;
  private string headerLine = "";
  private string valueLine = "";

  private void FormatItem(LVs item)
  {
    LGY names = item.ve((string) null, false);
    string[] sortedNames = new string[names.R()];
    int index = 0;
    while (index < names.R())
    {
      sortedNames[index] = (string) names.c(index);
      ++index;
    }
    Array.Sort<string>(sortedNames);
    if (this.layout == 0)
    {
      this.valueLine += "\n  ##### Item " + (object) this.itemCount + "#####\n";
      for (index = 0; index < sortedNames.Length; ++index)
      {
        string name = sortedNames[index];
        if (LDC.Fc(name) != null)
          this.valueLine = this.valueLine + "\n" + this.Pad(name) + " : " + this.JoinValues(item.vy(name, true));
      }
    }
    else
    {
      if (this.columns == null)
      {
        this.columns = new LGY();
        for (index = 0; index < sortedNames.Length; ++index)
        {
          string name = sortedNames[index];
          LDN field = LDC.Fc(name);
          // A name whose LDN has v equal to "rss" is not used as a column; if that leaves none,
          // the fallback below takes every name.
          if (field != null && (field.v == null || !field.v.Equals("rss")))
          {
            this.columns.Add((object) name);
            this.headerLine += this.Pad(field.K);
            this.valueLine += this.Pad(this.JoinValues(item.vy(name, true)));
            ++this.columnCount;
          }
        }
        if (this.columnCount == 0)
        {
          for (index = 0; index < sortedNames.Length; ++index)
          {
            string name = sortedNames[index];
            LDN field = LDC.Fc(name);
            this.columns.Add((object) name);
            this.headerLine += this.Pad(field.K);
            this.valueLine += this.Pad(this.JoinValues(item.vy(name, true)));
            ++this.columnCount;
          }
        }
      }
      else
      {
        for (index = 0; index < this.columns.R(); ++index)
        {
          string name = (string) this.columns.c(index);
          this.valueLine += this.Pad(this.JoinValues(item.vy(name, true)));
        }
      }
    }
  }

  public void Kz(LOW context, LVs item)
  {
    this.columnCount = 0;
    ++this.itemCount;
    this.headerLine = "";
    this.valueLine = "";
    this.FormatItem(item);
    // headerLine is only filled while columns are first chosen, so it is written once, with the
    // first item.
    if (this.itemCount == 1)
      this.output.nD(this.headerLine + "\n");
    this.output.nD(this.valueLine + "\n");
    this.Flush(context);
  }

  public void Ha(LOW context) => this.Flush(context);

  private void Flush(LOW context)
  {
    try
    {
      byte[] bytes = LkD.h(this.output.ToString());
      if (context.bkg != null)
      {
        context.bkg.HX(bytes);
        context.bkg.HK();
      }
      this.output = new LNm();
    }
    catch (System.Exception ex)
    {
      throw new CodedException("rsb:console_repsonse", "Unable to write to the console.The write failed because of the following error." + LkV.U(ex));
    }
  }

  private string JoinValues(LGY values)
  {
    string result = "";
    if (values != null)
    {
      if (values.R() == 1)
      {
        result = (string) values.c(0);
      }
      else
      {
        for (int index = 0; index < values.R(); ++index)
        {
          if (index != 0)
            result += ",";
          string value = (string) values.c(index);
          char[] separators = new char[1]{ ',' };
          // With several values, each is passed through LDC.b with ',' and '/', and the results
          // are joined by commas; a single value is used as it is.
          result = result + LDC.b(value, separators, '/');
        }
      }
    }
    return result;
  }

  private string Pad(string text)
  {
    // Text longer than width - 1 is shortened with LNG.M(text, 0, width - 6) and given a " ..."
    // suffix; e.g. width 20 passes 0 and 14.
    if (text.Length > this.columnWidth - 1)
      text = LNG.M(text, 0, this.columnWidth - 6) + " ...";
    string format = "{0,";
    if (this.layout == 0)
      format += "-";
    string padded = string.Format(format + this.columnWidth + "}", (object) text);
    return padded;
  }

  public void vu(LOW context, CodedException error) => throw error;

  public void HG(LOW context)
  {
    if (context.I.E)
      this.layout = 1;
    string width = context.I.F;
    if (width == null)
      return;
    int num = LDC.d(width);
    if (num != 0)
      this.columnWidth = num;
    // A width of 5 is raised to 10, and a zero result from LDC.d keeps the previous width.
    if (this.columnWidth >= 10)
      return;
    this.columnWidth = 10;
  }
}
