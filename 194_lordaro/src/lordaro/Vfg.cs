/*
 * HE creates a VfI for each table and keeps the latest one in B. For the drives SiteId column and
 * the workbooks DriveId column, RX returns a fixed AfR. Every other column goes to the base class,
 * and GP accepts every column.
 */
using lordaro;

namespace lordaro
{
  internal class Vfg : VBp
  {
    private VfI B;
    private readonly AKV<string, string[]> V = new AKV<string, string[]>();

    public Vfg()
    {
      this.V.g("drives", new string[1]
      {
        "SiteId"
      });
      this.V.g("workbooks", new string[1]
      {
        "DriveId"
      });
    }

    protected internal override VBQ HE(fV factory, Uml table)
    {
      this.B = new VfI(table, factory);
      this.B.h(bss.Y().C());
      return (VBQ) this.B;
    }

    protected internal override object RX(UfX expression, UzB table, string columnName)
    {
      // The map keys are lower case, so the table name is passed through dN.mG before the lookup.
      if (dN.LD(this.V.d(dN.mG((object) table.W())), columnName, true))
        return (object) new AfR(AfR.bj.WI, -1);
      return base.RX(expression, table, columnName);
    }

    protected internal override bool GP(UmC column)
    {
      return true;
    }
  }
}
