/*
 * Checks an IBaseContext against a policy and returns two IPlaceInfo objects.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IPolicyHolder {
    bool CheckPolicy(IBaseContext context);
    IPlaceInfo GetPolicyA();
    IPlaceInfo GetPolicyB();
  }
}
