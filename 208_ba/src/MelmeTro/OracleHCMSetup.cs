/*
 * Empty subclass that uses OracleHCMSetupGenBase's column discovery unchanged.
 */
namespace MelmeTro {
  internal class OracleHCMSetup : OracleHCMSetupGenBase {

  }
}
