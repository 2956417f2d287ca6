/*
 * Builds JSON text in an fJk through paired open and close calls for objects and arrays, plus a
 * member writer v(name, value). Two flags decide whether a comma is written before the next item.
 * a() resets the buffer and flags so the writer can be reused, and v() returns the text written so
 * far.
 */
using dbo200c;

namespace dbo200c
{
  internal sealed class THw
  {
    // Writes JSON text piece by piece, tracking whether the next value needs
    // a preceding comma.
    private fJk text;
    /// <summary>
    /// True at the very beginning and right after "{" or "[", where the next item needs no comma.
    /// </summary>
    private bool atStart;
    /// <summary>
    /// True after v wrote a name with no value, so the next "{" or "[" opens that member's value
    /// with no comma.
    /// </summary>
    private bool awaitingValue;

    public THw()
    {
      text = new fJk();
      atStart = true;
      awaitingValue = false;
    }

    public void a()
    {
      text.J(0);
      atStart = true;
      awaitingValue = false;
    }

    public string v()
    {
      string result = text.ToString();
      return result;
    }

    public void b()
    {
      // With b(), v("a","1"), a v("list", …) call where DZ.Kn flags the value, then n(), F() and
      // d(), a comma goes before list but not before "[".
      bool noComma = atStart || awaitingValue;
      if (!noComma)
      {
        text.ii(",");
      }
      text.ii("{");
      atStart = true;
      awaitingValue = false;
    }

    /// <summary>
    /// Closing sets atStart false, so a sibling written next gets a comma.
    /// </summary>
    public void d()
    {
      text.ii("}");
      atStart = false;
      awaitingValue = false;
    }

    public void n()
    {
      bool noComma = atStart || awaitingValue;
      if (!noComma)
      {
        text.ii(",");
      }
      text.ii("[");
      atStart = true;
      awaitingValue = false;
    }

    public void F()
    {
      text.ii("]");
      atStart = false;
      awaitingValue = false;
    }

    public void v(string name, string value)
    {
      // Only atStart is checked here, not awaitingValue.
      bool flag = atStart;
      if (!flag)
      {
        text.ii(",");
      }
      flag = DZ.Kn(name);
      if (!flag)
      {
        // The name is written by DZ.iq into the same buffer and followed by ":". When DZ.Kn(name)
        // holds, nothing is written for it.
        DZ.iq(name, true, text);
        text.ii(":");
      }
      flag = DZ.Kn(value);
      if (!flag)
      {
        awaitingValue = false;
        // The value is appended exactly as given, so the caller must pass it already in JSON form,
        // for example quoted for strings.
        text.ii(value);
      }
      else
      {
        awaitingValue = true;
      }
      atStart = false;
    }
  }
}
