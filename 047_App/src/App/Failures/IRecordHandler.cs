/*
 * Handles one ConfigProvider record per call.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IRecordHandler {



    void HandleRecord(ConfigProvider record);
  }
}
