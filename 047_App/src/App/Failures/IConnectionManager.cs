/*
 * Opens IBaseContext objects from a name and value, optionally with IndexedValues options, and
 * releases them by context or closes them by name or all at once.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IConnectionManager {
    IBaseContext OpenConnection(string name, string value);
    IBaseContext OpenConnectionWith(string name,string value,IndexedValues options);
    void ReleaseContext(IBaseContext context);
    void CloseConnection(string name);
    void CloseAllConnections();
  }
}
