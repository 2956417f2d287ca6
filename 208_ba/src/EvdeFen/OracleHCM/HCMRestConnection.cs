/*
 * Switches the shared REST path template to the HCM resources path.
 */
namespace EvdeFen.OracleHCM {
  internal class HCMRestConnection : RestConnection {
    public override void AddSiteAuth() {
      Url = "/hcmRestApi/resources/{0}/";
    }
  }
}
