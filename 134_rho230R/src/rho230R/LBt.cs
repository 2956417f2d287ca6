/*
 * Abstract base for named items, with an alias read by N and a name read by K, both fixed at
 * construction. By default its virtual members report no aF source and no aC parent, so r() is
 * null and V() returns LUD.s(). The LBD value marker is set through c, read through A and carried
 * over by XF.
 */
using System;

namespace rho230R
{
  public abstract class LBt : LBL, LiN {
    private readonly string alias;
    private readonly string name;
    private LBD valueMarker = null;
    public abstract bool Equals(string other);
    protected LBt(string alias, string name) {
      this.alias = alias;
      this.name = name;
    }
    public virtual string N() {
      string returnString = this.alias;
      return returnString;
    }
    public virtual string K()
    {
      string returnString = this.name;
      return returnString;
    }
    public virtual LGB aF()
    {
      LGB returnValue = null;
      return returnValue;
    }
    public string r()
    {
      LGB columnSource = aF();
      string returnString;
      if (columnSource != null)
      {
        returnString = columnSource.r();
      }
      else
      {
        returnString = null;
      }
      return returnString;
    }
    public string u()
    {
      WWM columnBuilder = new WWM();
      LGB columnSource = aF();

      if (columnSource != null)
      {
        columnBuilder.kW(columnSource.J());
      }

      // The "." is appended only when columnBuilder.K() is above zero after the optional aF part.
      // The alias from N() is then used before the name from K().
      if (columnBuilder.K() > 0)
      {
        columnBuilder.kW(".");
      }

      if (this.N() != null)
      {
        columnBuilder.kW(this.N());
      }
      else if (K() != null)
      {
        columnBuilder.kW(K());
      }

      string returnString = columnBuilder.ToString();
      return returnString;
    }
    public virtual LBL aC()
    {
      LBL returnValue = null;
      return returnValue;
    }
    public virtual bool at()
    {
      bool returnValue = false;
      return returnValue;
    }
    public virtual bool ap()
    {
      bool returnValue = true;
      return returnValue;
    }
    public virtual LUD V()
    {
      LBL parent = aC();
      LUD returnValue;
      if (parent != null)
      {
        returnValue = parent.Wz();
      }
      else
      {
        returnValue = LUD.s();
      }
      return returnValue;
    }
    public virtual LBL ab()
    {
      LBL returnValue = null;
      return returnValue;
    }
    public virtual bool aG()
    {
      bool returnValue = false;
      // True only when alias and name are both set and differ under ordinal, case-sensitive
      // comparison. For example, alias "x" with name "y" gives true, while equal strings or a null
      // side give false.
      if (this.N() != null && K() != null)
      {
        if (this.N().Equals(K()))
        {
          returnValue = false;
        }
        else
        {
          returnValue = true;
        }
      }
      return returnValue;
    }
    public LBD A()
    {
      LBD returnValue = valueMarker;
      return returnValue;
    }
    public void c(LBD valueMarkerDetails)
    {
      valueMarker = valueMarkerDetails;
    }
    public void Uq(Lij visitor)
    {
      visitor.UR(this);
    }
    protected override void XF(LBL source)
    {
      // The cast throws when source is not an LBt. The marker reference is shared, not copied.
      LBt other = (LBt)source;
      valueMarker = other.valueMarker;
    }
  }
}
