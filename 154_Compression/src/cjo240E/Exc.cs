/*
 * Factory that maps a type code to the node class whose mvF reports the same code; k, a and N are
 * shorthands that leave the element or the string empty.
 */
namespace cjo240E {
  using cjo240E.tuJ;

  internal sealed class Exc : tlx
  {
    public Ext k(int t) 
    {
      return H(t, null, "");
    }

    public Ext a(int t, string s) 
    {
      return H(t, null, s);
    }

    public Ext N(int t, ExG element) 
    {
      return H(t, element, "");
    }

    public Ext H(int t, ExG element, string s) 
    {
      // Only code 2 uses s and only codes 1, 3, 4 and 5 use element; any code outside 0 to 6
      // throws EIJ 1099.
      if (t==0)
        return new ExE();
      else if (t==1)
        return new ExI(element);
      else if (t==6)
        return new ExR();
      else if (t==3)
        return new Exl(element);
      else if (t==4)
        return new Exv(element);
      else if (t==5)
        return new ExF(element);
      else if (t==2)
        return new ExY(s);
      else
        throw new EIJ(1099, "Invalid EDINode type.");
    }
  }
}
