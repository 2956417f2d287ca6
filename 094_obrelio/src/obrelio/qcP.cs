/*
 * Subclass of qcd with a single constructor that forwards code and message unchanged.
 */
namespace obrelio {
  internal class qcP : qcd {

    public qcP(int code, string message)
      : base(code, message) {
    }

  }

}
