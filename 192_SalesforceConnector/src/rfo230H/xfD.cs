/*
 * Catalog of messages. d returns a stored translation only when the language equals uk.l and the
 * entry is not empty; otherwise it returns the message unchanged. The map starts empty here. Y
 * builds an os error through uk.Q using the shared instance C.
 */
namespace rfo230H {

class xfD : R {

  public static xfD C;

  private readonly AcR<string, string> messages;

  public string d(string language, string message) {
    string result = message;
    if (language.Equals(uk.l)) {
      string localized = this.messages.W(message);
      if (!Ec.DA(localized)) {
        result = localized;
      }

    }

    return result;
  }

  static xfD() {
    xfD.C = new xfD();
  }

  protected internal xfD() {
    this.messages = new AcR<string, string>();
  }

  public static os Y(string code, string message, params object[] args) {
    return uk.Q(xfD.C, code, message, args);
  }
}

}
