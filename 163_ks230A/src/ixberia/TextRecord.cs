/*
 * Holds nine text values, each kept in its own dXc, plus one integer, and exposes them through
 * getters that return each holder's G() result. Reset clears the record in place, and Clone copies
 * it field by field.
 */
using System;

namespace ixberia
{
  internal sealed class TextRecord : ICloneable
  {
    public TextRecord()
    {
    }

    /// <summary>
    /// Calls d() on every holder and sets number to 0 instead of assigning new dXc instances, so
    /// the same holder objects stay attached to this record.
    /// </summary>
    public void Reset()
    {
      this.text1.d();
      this.text2.d();
      this.text3.d();
      this.text4.d();
      this.number = 0;
      this.text5.d();
      this.text6.d();
      this.text7.d();
      this.text8.d();
      this.text9.d();
    }

    public string GetText1()
    {
      string a = this.text1.G();
      return a;
    }

    public string GetText2()
    {
      string a = this.text2.G();
      return a;
    }

    public string GetText3()
    {
      string a = this.text3.G();
      return a;
    }

    public string GetText4()
    {
      string a = this.text4.G();
      return a;
    }

    public int GetNumber()
    {
      int a = this.number;
      return a;
    }

    public string GetText5()
    {
      string a = this.text5.G();
      return a;
    }

    public string GetText6()
    {
      string a = this.text6.G();
      return a;
    }

    public string GetText7()
    {
      string a = this.text7.G();
      return a;
    }

    public string GetText8()
    {
      string a = this.text8.G();
      return a;
    }

    public string GetText9()
    {
      string a = this.text9.G();
      return a;
    }

    /// <summary>
    /// MemberwiseClone copies each field's value directly without running the constructor or the
    /// field initializers, so no new dXc is created here.
    /// </summary>
    public object Clone()
    {
      object a = this.MemberwiseClone();
      return a;
    }

    private dXc text1 = new dXc();

    private dXc text2 = new dXc();

    private dXc text3 = new dXc();

    private dXc text4 = new dXc();

    private int number;

    private dXc text5 = new dXc();

    private dXc text6 = new dXc();

    private dXc text7 = new dXc();

    private dXc text8 = new dXc();

    private dXc text9 = new dXc();
  }
}
