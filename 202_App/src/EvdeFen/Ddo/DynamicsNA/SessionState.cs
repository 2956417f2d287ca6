/*
 * Holds a session's name, status, message and handler, plus a pending list that starts null. Name
 * and handler can be read and written; status and message can only be set here, and status starts
 * at SessionStatus.None.
 */
namespace EvdeFen.Ddo.DynamicsNA {
  using EvdeFen.Ddo.DynamicsNA.Utilities;

  class SessionState {
    #region Private Variables
    private string name;
    private string message;
    private SessionHandler handler;
    private SessionStatus status = SessionStatus.None;
    private ItemList<string> pending = null;
    #endregion

    #region Public Methods
    public string GetName() {
      return name;
    }

    public void SetName(string value) {
      name = value;
    }

    public void SetStatus(SessionStatus value) {
      this.status = value;
    }

    public void SetMessage(string value) {
      message = value;
    }

    public SessionHandler GetHandler() {
      return this.handler;
    }

    public void SetHandler(SessionHandler value) {
      this.handler = value;
    }
    #endregion
  }
}
