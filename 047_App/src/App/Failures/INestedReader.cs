/*
 * Extends IResultHolder and exposes an IHeaderReader through GetNested.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface INestedReader : IResultHolder {
    IHeaderReader GetNested();
  }
}
