/*
 * Binds an RgP format to a PZx target in one call.
 */
namespace App.Failures {
  internal interface IFormatBinder {
    void BindFormat(RgP format,PZx target);
  }
}
