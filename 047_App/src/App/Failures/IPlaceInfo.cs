/*
 * Returns a place name and accepts a CommandContext that sets the place.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IPlaceInfo {
    string GetPlaceName();
    void SetPlace(CommandContext context);
  }
}
