/*
 * Holds the outcome of validating one request: a status, plus the unsupported items, the messages
 * grouped by kind and the formula messages that the validator attaches through the setters. U only
 * lets the status worsen among Val, Not and Non. Once Non is set, later Not or Val calls leave it
 * alone, and a Not is kept against a later Val; any other value is stored as given.
 */
namespace ks230A {
  // Base implementation of the diagnostic result
  internal class PCF : Plz {
    private XFv status;
    private PjN<object> unsupportedItems = null;
    private Xjj<Pzg, PjN<object>> messages = null;
    private Xjj<object, object> formulaMessages = null;
    public PCF(XFv status) {
      this.status = status;
    }
    public void U(XFv status) {
      if (status == XFv.Not) {
        if (this.status == XFv.Non) {
          return;
        }
      } else if (status == XFv.Val) {
        if (this.status == XFv.Non || this.status == XFv.Not) {
          return;
        }
      }
      this.status = status;
    }
    public void k(PjN<object> items) {
      this.unsupportedItems = items;
    }
    public void b(Xjj<Pzg, PjN<object>> messages) {
      this.messages = messages;
    }
    public void C(Xjj<object, object> messages) {
      this.formulaMessages = messages;
    }
    public XFv JV() {
      XFv result = this.status;
      return result;

    }

    /// <summary>
    /// Always returns null, because this class stores no request.
    /// </summary>
    public XFH JJ() {
      XFH result = null;
      return result;

    }


    /// <summary>
    /// Return the unsupported items
    /// </summary>
    public PjN<object> JI() {
      PjN<object> result = this.unsupportedItems;
      return result;

    }

    /// <summary>
    /// Return the messages by kind
    /// </summary>
    public Xjj<Pzg, PjN<object>> JA() {
      Xjj<Pzg, PjN<object>> result = this.messages;
      return result;

    }
    /// <summary>
    /// Return the formula messages
    /// </summary>
    public Xjj<object, object> JT() {
      Xjj<object, object> result = this.formulaMessages;
      return result;
    }

  }
}
