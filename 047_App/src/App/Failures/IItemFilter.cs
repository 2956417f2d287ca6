/*
 * Accepts or rejects a CommandContext through two separate calls.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IItemFilter {
    void AcceptItem(CommandContext context);
    void RejectItem(CommandContext context);
  }
}
