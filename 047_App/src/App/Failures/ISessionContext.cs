/*
 * Exposes an IBaseContext scope and a user name. It has get and set pairs for an int id, an active
 * flag, DbCommandRequest settings and CommandParameters state, plus Reset, SetVisible and IsReady.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ISessionContext {
    IBaseContext GetScope();
    string GetUserName();
    int GetId();
    void SetId(int id);
    bool IsActive();
    void SetActive(bool active);
    DbCommandRequest GetSettings();
    void SetSettings(DbCommandRequest settings);
    CommandParameters GetState();
    void SetState(CommandParameters state);
    void Reset();
    void SetVisible(bool visible);
    bool IsReady();
  }
}
