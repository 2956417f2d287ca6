/*
 * SXe turns its own LS() result into a string through the object SOJ.J() returns, answers fh()
 * with true, and uses Tf to make new instances tied back to itself.
 */
using EvdeFen.Data.Model.Conditions;
using EvdeFen.Data.Query.Statements;

namespace eeo160j {
  internal class SXe : SBG, SBp, Sll, SlV, Sln, SlR {
    public SXe(SwO tkn
             , SlV rtkn
             , SQG dat)
      : base(tkn, rtkn, dat) {
    }

    protected SXe(int btID
         , SXa.By.Rz has
         , SXe ont)
      : base(btID, has, ont) {
    }

    /// <summary>
    /// Passing this gives each new instance a reference to the one that made it.
    /// </summary>
    protected override SBJ Tf(int btID, SXa.By.Rz has) {

      SBJ ocln
        = new SXe(btID, has, this);

      return (ocln);
    }

    public override string La() {
      SOJ zxld = SOJ.J();

      SOR<SOY> wlst = new SOR<SOY>();

      wlst.Add(LS());

      string wstm = zxld.Z(wlst);

      return (wstm);
    }

    public override bool fh() {
      bool stce = true;

      return (stce);
    }
  }
}
