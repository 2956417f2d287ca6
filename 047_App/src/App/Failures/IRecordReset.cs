/*
 * Resets a single record by name, or all of them through ResetAll.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IRecordReset {
    void ResetRecord(string name);
    void ResetAll();
  }
}
