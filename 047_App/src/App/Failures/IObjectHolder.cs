/*
 * A get and set pair for one untyped object; IErrorInfo and IStateObserver take it.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IObjectHolder {
    object GetObject();
    void SetObject(object value);
  }
}
