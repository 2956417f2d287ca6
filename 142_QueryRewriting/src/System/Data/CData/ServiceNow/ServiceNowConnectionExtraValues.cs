/*
 * Supplies licenses for the connection component. At runtime it prefers a key saved in the license
 * context and copies that key into the connection instance. Otherwise it looks up a key, saves it
 * in the context, and returns an empty ByteLicense.
 */
using System.Data.SqlClient;
using System.Data.Common;
using System.ComponentModel;
using QueryRewriting;
using System.Text;

namespace System.Data.CData.ServiceNow {
sealed internal class ServiceNowConnectionExtraValues : System.ComponentModel.LicenseProvider {
  public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
	int numLicensesUnused = 0;
    ByteLicense license = null;
    // With no context there is nothing to save to, so no license is produced.
    if(context == null)
      return null; //no license
    if(context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
      // look for a runtime license first
      string runtimelicenseKey = null;
      try {
        runtimelicenseKey = context.GetSavedLicenseKey(type, null);
      } catch (Exception) { }

      if(runtimelicenseKey != null) {
        // The key is stored with a trailing NUL byte and encoded with the system's default code
        // page.
        license = new ByteLicense(Encoding.Default.GetBytes(runtimelicenseKey + "\0"));
        // The instance must be a ServiceNowConnection; any other type throws InvalidCastException,
        // and a null instance throws NullReferenceException on the next line.
        ServiceNowConnection conn = (ServiceNowConnection)instance;
        conn.RuntimeLicense = runtimelicenseKey;
      }

      // fallback to development license
      if(license != null) {
	    return license;
      }
    }

    // At design time, or when no runtime key is saved, a key is looked up and saved for later
    // runtime use; a failed lookup saves nothing, and in both cases an empty ByteLicense is
    // returned.
    if(license == null) {
	  string licenseKey = null;
      try {
		licenseKey = QueryRewriting.LicenseManager.GetLicenseMessage(1, type, ref numLicensesUnused);
      } catch (Exception) { }

      if(licenseKey != null) {
	    context.SetSavedLicenseKey(type, licenseKey);
      }
    }

    //none of the above, return the Unlicenced context
    return new ByteLicense(null);
  }
}
}
