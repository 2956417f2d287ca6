/*
 * Reads a session and returns its IBaseContext, or a value by PgY key.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ISessionReader {
    void ReadSession();
    IBaseContext GetSessionContext();
    object GetSessionValue(PgY key);
  }
}
