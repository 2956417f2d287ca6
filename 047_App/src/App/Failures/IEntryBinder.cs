/*
 * Binds a Node to an IRowProvider in one call.
 */
namespace App.Failures {
  internal interface IEntryBinder {
    void BindEntry(Node node,IRowProvider provider);
  }
}
