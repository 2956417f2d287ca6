/*
 * Variant of EdiInterchangeWriter whose constructor also calls Efz(1) after base setup.
 */
using System.Transactions;
using System.Security;

namespace QueryRewriting {
  internal sealed class EdiStreamWriter : EdiInterchangeWriter {
    public EdiStreamWriter(object listener, object context) : base(listener, context) { this.Efz(1); }
  }
}
