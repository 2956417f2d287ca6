/*
 * Wraps raw license bytes as a License whose key is their NodeIdentity.GetString text, or empty
 * once null or disposed.
 */
using System.ComponentModel;

namespace Archiving
{
	internal sealed class BinaryLicense : License
	{
		public byte[] LicenseData = null;

		public BinaryLicense(byte[] data)
		{
			LicenseData = data;
		}

		public override string LicenseKey { get { return LicenseData == null ? "" : NodeIdentity.GetString(LicenseData, 0, LicenseData.Length); } }

		public override void Dispose()
		{
			LicenseData = null;
		}
	}
}
