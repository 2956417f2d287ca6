/*
 * Writes an aGJ value tree into an aGZ builder, and GT returns the builder's result. Without a
 * builder given, Rf makes its own and brackets the write with v and e; with one given, the tree
 * goes straight into it. Write recurses through documents and arrays, opening each named element
 * with A and closing it with J.
 */
namespace mivavik170g
{
  using System;

  internal sealed class aYf : aYm
  {
    protected internal aYf() : this((aGZ)null) { }

    protected internal aYf(aGZ a)
    {
      this.builder = a;
    }

    private aGZ builder;

    public void Rf(aGJ a)
    {
      if (null == this.builder)
      {
        this.builder = new aGZ(null);
        this.builder.v();
        aYf.Write(a, this.builder);
        this.builder.e();
      }
      else
      {
        aYf.Write(a, this.builder);
      }
    }

    public Object GT()
    {
      Object result = this.builder.d();
      return result;
    }

    private static void Write(aGJ a, aGZ b)
    {
      switch (a.bwz)
      {
        case 3:
        case 4:
          // An unnamed container, such as the root, adds no element of its own; only its children
          // are written.
          if (null != a.t)
          {
            b.A(a.t, a.bwz);
          }
          for (int i = 0; i < a.j.W(); i++)
          {
            aGJ child = a.j.TU(i);
            aYf.Write(child, b);
          }
          if (null != a.t)
          {
            b.J();
          }
          break;
        case 1:
        case 2:
        case 8:
        case 9:
        case 16:
        case 18:
          b.A(a.t, a.bwz);
          b.s(a.P);
          b.J();
          break;
        case 5:
          b.A(a.t, a.bwz);
          b.s(a.P);
          b.J();
          break;
        case 7:
          b.A(a.t, a.bwz);
          b.s(a.P);
          b.J();
          break;
        // Type 10 gets an element with no value. Types with an empty case, and any with no case
        // such as 19, write nothing.
        case 10:
          b.A(a.t, a.bwz);
          b.J();
          break;
        case 11:
          break;
        case 12:
          break;
        case 13:
          break;
        case 14:
          break;
        case 15:
          break;
        case 17:
          break;
        case 255:
          break;
        case 127:
          break;
        case 6:
          break;
      }
    }
  }
}
