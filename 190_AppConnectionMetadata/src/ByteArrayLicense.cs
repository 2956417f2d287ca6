/*
 * Wraps raw license bytes as a System.ComponentModel.License whose key is those bytes converted to
 * a string, or empty once the data is null or disposed.
 */
namespace App.ConnectionMetadata {
  internal sealed class ByteArrayLicense : System.ComponentModel.License {
    public byte[] LicenseData;

    public ByteArrayLicense(byte[] data) {
      this.LicenseData = data;
    }

    public override string LicenseKey {
      get {
        string result;
        if (LicenseData == null) {
          result = "";
        } else {
          result = NativeUtil.GetString(LicenseData, 0, LicenseData.Length);
        }
        return result;
      }
    }

    public override void Dispose() {
      LicenseData = null;
    }
  }
}
