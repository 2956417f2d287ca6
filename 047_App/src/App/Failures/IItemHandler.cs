/*
 * Handles a single CommandContext, the argument IItemFilter and IItemObserver also take.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IItemHandler {
    void HandleItem(CommandContext context);
  }
}
