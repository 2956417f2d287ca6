/*
 * EdiWriterBase subclass that calls b(0) after construction and again after every base EMo() call.
 */
using System.Transactions;
using System.Security;

namespace QueryRewriting {
  internal sealed class ResettingEdiWriter : EdiWriterBase {
    public ResettingEdiWriter(object listener, object context) : base(listener, context) { b(0); }

    public override void EMo() {
      base.EMo();

      b(0);
    }
  }
}
