/*
 * Receives a binding as a plain object or as a PnR source; IQueryResult.Bind accepts it.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IBindingTarget {
    void BindObject(object value);
    void BindSource(PnR source);
  }
}
