/*
 * Collects each row passed to RI, in order, for reading back by index with RM, counting with GV
 * and clearing with GS. RI always returns false.
 */
using System;

namespace mivavik170g
{
  internal sealed class aYq : aYX
  {
    public aYq()
    {
      this.rows = new CfE<Object[]>();
    }

    public bool RI(Object[] a)
    {
      this.rows.Add(a);
      bool result = false;
      return result;
    }

    public Object[] RM(int a)
    {
      Object[] result = this.rows.TU(a);
      return result;
    }

    public int GV()
    {
      int num = this.rows.W();
      return num;
    }

    public void GS()
    {
      this.rows.Clear();
    }

    private readonly CfE<Object[]> rows;
  }
}
