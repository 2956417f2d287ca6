/*
 * CanHandle returns a bool for an exception; HandleError receives it.
 */
namespace App.Failures {
  using System;
  using System.Windows.Forms;

  internal interface IErrorHandler {
    bool CanHandle(System.Exception exception);
    void HandleError(System.Exception exception);
  }
}
