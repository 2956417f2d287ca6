/*
 * Logs a message or an exception, each with an int level; IFullContext extends it.
 */
namespace App.Failures {
  using System;
  using System.Windows.Forms;

  internal interface IErrorLog {
    void LogMessage(string message,int level);
    void LogException(System.Exception exception,int level);
  }
}
