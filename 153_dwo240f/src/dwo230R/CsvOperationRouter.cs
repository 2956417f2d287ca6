/*
 * Dispatches a CSV call. When options.D is set, only SELECT queries are allowed and they run
 * through AggregateSelectOperation; otherwise the call goes to an operation named from the
 * "Operation" attribute.
 */
using MelmeTro;

namespace dwo230R {
  internal class CsvOperationRouter: QGx, MelmeTro.RSBOperation {
    public void Exec(MelmeTro.RSBContext d) {
      this.U(d);
      QKN options = QKN.E(d, l, dtd.Js());
      if(options.D) {   // aggregate file mode
        if(k.M() != BWl.SELECT) {
          throw Qyx.I("500", "Invalid Query type with AggregateFile mode, only SELECT queries are supported.");
        }
        d.Call(new AggregateSelectOperation(), l);
      }
      else {
        d.Call("MELMETRO.CSVPROVIDEROPS."+l.GetAttr("Operation"),l);
      }
    }    
    public string Info() {
      string info = null;
      return info;
    }
  }
}
