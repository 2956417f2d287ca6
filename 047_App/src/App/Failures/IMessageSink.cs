/*
 * Posts plain, warning, error, detail, notice and int-coded messages as strings, with
 * parameterless Flush and Reset calls.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IMessageSink {
    void PostMessage(string message);
    void Flush();
    void PostWarning(string message);
    void PostCodedMessage(int code,string message);
    void PostError(string message);
    void PostDetail(string message);
    void Reset();
    void PostNotice(string message);
  }
}
