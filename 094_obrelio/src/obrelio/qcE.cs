/*
 * Subclass of qcd whose constructors only forward their arguments to its base.
 */
namespace obrelio {
  internal class qcE : qcd {

    public qcE()
      : base(0) {
    }

    public qcE(int code, string message)
      : base(code, message) {
    }

    public qcE(string message)
      : base(message) {
    }
  }

}
