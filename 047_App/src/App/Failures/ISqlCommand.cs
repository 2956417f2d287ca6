/*
 * Executes against an ntW target with object arguments and combines IPairProvider arrays. It
 * reports text, timeout, retry count, priority and three status flags.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ISqlCommand {
    object Execute(ntW target,object[] arguments);
    IPairProvider Combine(IPairProvider[] providers);
    string GetText();
    int GetTimeout();
    int GetRetryCount();
    int GetPriority();
    bool IsPrepared();
    bool IsCancelled();
    bool IsComplete();
  }
}
