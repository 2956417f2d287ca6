/*
 * Collects string items, each a WXJ built with the current mode, and writes them out as a
 * SpreadsheetML sst element. f adds an item from plain text. w handles an element's start and b
 * handles its end with its text, and together they rebuild items from si, r, rPh and t markup. The
 * two share state, runIndex and current, so they must be called in document order, with each si
 * opened before its children. K then emits every item's o.
 */
using System;


using rxo220u;

namespace rxo220u {
  internal class WXS
  {
    private AIf attributes;
    /// <summary>
    /// 0 means inside an si but outside any r or rPh, 1 means inside rPh and 2 means inside r; w
    /// sets it on those openings and b returns it to 0 when they close.
    /// </summary>
    private int state = 0;
    private WXJ current = null;
    /// <summary>
    /// Reset to -1 at each si, so the first r or bare t brings it to 0.
    /// </summary>
    private int runIndex = 0;
    private cup items = null;
    private int mode = 0;

    public WXS()
    {
      items = new cup();
    }

    public WXJ j(int index)
    {
      WXJ item = (WXJ)items.C(index);

      return item;
    }

    /// <summary>
    /// o and S get the same text; the result is items.O() as it was before the add, so it is 3 when
    /// three items already exist.
    /// </summary>
    public int f(String text)
    {
      WXJ item = new WXJ(mode);

      item.o = text;
      item.S = text;

      int count = items.O();
      items.Add(item);
      int result = count;

      return result;
    }

    public void K(int value)
    {
      mode = value;
    }

    /// <summary>
    /// Writes uniqueCount from the item count, then one si/t pair per item holding only o, escaped
    /// through WSd.PD.
    /// </summary>
    public String K()
    {
      ckS builder = new ckS();

      builder.Mg("<sst xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"");
      builder.Mg(WSd.A(" uniqueCount=\"{0}\">", new string[] { WSd.A(items.O()) }));

      int index;
      WXJ item;
      String result;

      for (index = 0; index < items.O(); index++)
      {
        builder.Mg("<si><t>");

        item = (WXJ)items.C(index);
        builder.Mg(WSd.PD(item.o));

        builder.Mg("</t></si>");
      }

      builder.Mg("");

      result = builder.ToString();

      return result;
    }

    public void G()
    {
      items.Clear();
    }

    /// <summary>
    /// Only the first reader is kept and later calls change nothing; it must be set before w meets
    /// a run property element, because GetAttribute reads it.
    /// </summary>
    public void O(AIf reader)
    {
      if (attributes == null)
      {
        attributes = reader;
      }
    }

    protected internal void w(String name)
    {
      String value;
      String rgb;
      if (name.Equals("si"))
      {
        current = new WXJ(mode);
        runIndex = -1;
        state = 0;
      }
      else if (name.Equals("rPh"))
      {
        state = 1;
      }
      else if (name.Equals("r"))
      {
        state = 2;

        runIndex++;
      }
      else if (name.Equals("t"))
      {
        // A t directly under si, with no r around it, counts as its own run; a t inside r was
        // already counted by the r.
        if (state == 0)
        {
          runIndex++;
        }
      }

      if (state == 2)
      {
        if (name.Equals("rFont") || name.Equals("charset") || name.Equals("family") || name.Equals("shadow") || name.Equals("condense") || name.Equals("extend") || name.Equals("sz") || name.Equals("vertAlign") || name.Equals("scheme"))
        {
          value = GetAttribute("val");

          if (value != null)
          {
            current.M.E(name + "_" + runIndex, GetAttribute("val"));
          }
        }
        else if (name.Equals("b") || name.Equals("i") || name.Equals("strike") || name.Equals("outline"))
        {
          value = GetAttribute("val");

          // A toggle without a val attribute is stored as "true", so a bare b in the second run
          // stores "true" under "b_1".
          current.M.E(name + "_" + runIndex, (value == null) ? "true" : value);
        }
        else if (name.Equals("color"))
        {
          rgb = GetAttribute("rgb");

          if (rgb != null)
          {
            current.M.E("color_rgb_" + runIndex, rgb);
          }
        }
        else if (name.Equals("u"))
        {
          value = GetAttribute("val");

          current.M.E(name + "_" + runIndex, (value == null) ? "single" : value);
        }
      }
    }

    protected internal void b(String name, String text)
    {
      if (name.Equals("si"))
      {
        // Stores the last run index, not the number of runs: an si with two r elements ends with
        // runIndex 1, so "count" is "1".
        current.M.E("count", runIndex.ToString());

        items.Add(current);

        current = null;
        state = 0;
      }
      else if (name.Equals("t"))
      {
        // Text inside rPh (state 1) is skipped, so o concatenates the WSd.Ph form of only the
        // plain and run t texts, in order.
        if ((state == 0) || (state == 2))
        {
          if (current.o == null)
          {
            current.o = WSd.Ph(text);
          }
          else
          {
            current.o += WSd.Ph(text);
          }

          current.M.E("t_" + runIndex, WSd.Ph(text));
        }
      }
      else if (name.Equals("r"))
      {
        this.state = 0;
      }
      else if (name.Equals("rPh"))
      {
        state = 0;
      }
    }

    private String GetAttribute(String name)
    {
      // Checks every attribute without stopping, so if a name repeats, the last match wins; the
      // result is null when nothing matches.
      int count = attributes.w();
      String value = null;
      int index;

      for (index = 0; index < count; index++)
      {
        if (name.Equals(attributes.w(index)))
        {
          value = attributes.j(index);
        }
      }

      String result = value;

      return result;
    }
  }
}
