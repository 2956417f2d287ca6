/*
 * Six callbacks that each receive an IObjectHolder. Start, stop and failure also get an
 * IErrorInfo, and failure gets the exception too.
 */
namespace App.Failures {
  using System;
  using System.Windows.Forms;

  internal interface IStateObserver {
    void OnLoad(IObjectHolder holder);
    void OnSave(IObjectHolder holder);
    void OnClose(IObjectHolder holder);
    void OnStart(IObjectHolder holder,IErrorInfo info);
    void OnStop(IObjectHolder holder,IErrorInfo info);
    void OnFailure(IObjectHolder holder,IErrorInfo info,System.Exception exception);
  }
}
