using dgp230B;
using System.Resources;

namespace dgp230B {
  /// <summary>
  /// A retriever for miscellaneous query trees.
  /// </summary>
  internal sealed class vNv : PHI {

    /// <summary>
    /// The standard scheme from ODBC layer.
    /// </summary>
    private readonly FH standardScheme;

    /// <summary>
    /// The scheme from the underlying MongoDB ODBC schema file.
    /// </summary>
    private readonly FH fileScheme;

    /// <summary>
    /// A public constructor.
    /// </summary>
    /// <param name="standardScheme">the scheme from the standard scheme from ODBC layer</param>
    public vNv(FH standardScheme)
        : this(standardScheme, new FH()) {
    }

    /// <summary>
    /// A public constructor.
    /// </summary>
    /// <param name="standardScheme">the scheme from the standard scheme from ODBC layer</param>
    /// <param name="fileScheme">the scheme from the underlying MongoDB ODBC schema file</param>
    public vNv(FH standardScheme, FH fileScheme) {
      this.standardScheme = standardScheme;
      this.fileScheme = fileScheme;
    }

    /// <see cref="dgp230B.PHI.TH(dgp230B.PcF)"/>
    public void TH(PcF r) {
    }

    /// <see cref="dgp230B.PHI.TH(dgp230B.PHR)"/>
    public void TH(PHR c) {
    }

    /// <see cref="dgp230B.PHI.TH(dgp230B.PTG)"/>
    public void TH(PTG lv) {
    }

    /// <see cref="dgp230B.PHI.TH(dgp230B.PTM)"/>
    public void TH(PTM ef) {
      // Only PTL expressions whose G() is a PLX column are checked; everything else passes without
      // a check.
      if (!(ef is PTL)) {
        return;
      }
      PTL ec = (PTL)ef;
      if (!(ec.G() is PLX)) {
        return;
      }
      PTG lv = (PTG)ec.G();
      jWj ia = null;
      // A virtual-table column is resolved from the file scheme, but only when that scheme has
      // entries. Otherwise the column is resolved from its own W() or from the standard scheme.
      if (lv.sw() != null && this.fileScheme.G() != 0) {
        // the field is from the a virtual table.
        ia = this.fileScheme.G(ec.J());
      } else {
        if (((PLX)ec.G()).W() != null) {
          ia = ((PLX)ec.G()).W().J();
        } else {
          ia = this.standardScheme.G(ec.J());
        }
      }
      int type;
      // special handle for library column, the original ODBC type attribute may be wrong.
      if (ia.TQ("other:datasourcedatatype") != null) {
        type = vMv.k(ia.TQ("other:datasourcedatatype"));
      } else {
        type = vMv.k(ia.z());
      }

      // Oid and OidString, they are not that compatible.
      if (ec.a() == PMa.Hm && type != 2) {
        throw vTO.G(null, "This feature has not yet been implemented.");
      }

      // Datetime/Date
      if (ec.a() == PMa.JDMX || ec.a() == PMa.PgG || ec.a() == PMa.iey || ec.a() == PMa.Dr) {
        // Date and time comparisons accept only types 1, 2, 7, 9 and 16 to 19; any other type
        // throws.
        if (!(type == 1 || type == 2 || type == 7 || type == 9
            || type == 16 || type == 17 || type == 18 || type == 19)) {
          throw vTO.G(null, "This feature has not yet been implemented.");
        }
      }
    }

    /// <see cref="dgp230B.PHI.TH(dgp230B.PTs)"/>
    public void TH(PTs j) {
    }
  }
}
