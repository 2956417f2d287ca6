/*
 * Returns three IPlaceInfo objects through separate parameterless getters.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IOutputProvider {
    IPlaceInfo GetOutputA();
    IPlaceInfo GetOutputB();
    IPlaceInfo GetOutputC();
  }
}
