/*
 * Pairs a name with a bool flag that g() reads and X() writes. Equality and hashing use only the
 * name, so two Referral objects with the same name are equal whatever their flags, and a null name
 * hashes to 0.
 */
using System;

namespace garroDex
{

  internal class Referral
  {
    private bool flag = false;
    private string name = "";

    public Referral(string value)
    {
      name = value;
    }

    public bool g()
    {
      return flag;
    }

    public void X(bool value)
    {
      flag = value;
    }

    public string w()
    {
      return name;
    }

    public override int GetHashCode()
    {
      return name == null ? 0 : name.GetHashCode();
    }

    /// <summary>
    /// Names are compared with string Equals, which is case-sensitive.
    /// </summary>
    public override bool Equals(object other)
    {
      Referral item;
      bool result;

      if (other == null)
      {
        result = false;
      }
      else if (other == this)
      {
        result = true;
      }
      else if (!(other is Referral))
      {
        result = false;
      }
      else
      {
        item = (Referral) other;

        if (item.w().Equals(this.w()))
        {
          result = true;
        }
        else
        {
          result = false;
        }
      }

      return result;
    }
  }
}
