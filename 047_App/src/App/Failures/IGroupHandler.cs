/*
 * Handles a single tgE group passed in one call.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IGroupHandler {
    void HandleGroup(tgE group);
  }
}
