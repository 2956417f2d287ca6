/*
 * Holds static registration state. The static constructor runs once before the class is first
 * used: it passes a new OfxProviderFactory to ProviderRegistry.C and adds the GETOFXDATA key with
 * typeof(OfxOperation) to operationMap through d.
 */
using System;


namespace OfxStatements {

// OFXOps
internal class OfxAdoRegistration {
  public static bool isRegistered = false;
  public static bool isLoaded = false;

  public static string[] operationNames = null;
  public static string[] attributeNames = null;

  public static TypeMap<string, System.Type> operationMap = new TypeMap<string, System.Type>();
  public static TypeMap<string, System.Type> typeMap = null;
  public static ServiceRegistry services = new ServiceRegistry();

  static OfxAdoRegistration() {
    ProviderRegistry.C(new OfxProviderFactory());
    OfxAdoRegistration.operationMap.d("MELMETRO.OFXADOOPS.GETOFXDATA", typeof(OfxOperation));
  }
}
}
