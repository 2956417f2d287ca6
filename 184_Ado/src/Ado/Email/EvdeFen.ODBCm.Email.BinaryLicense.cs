/*
 * Wraps a license byte array as a System.ComponentModel License: LicenseKey is o.g over the whole
 * array, an empty string once Dispose has dropped the bytes.
 */
using System.ComponentModel;

namespace Ado.Email
{
	internal sealed class BinaryLicense : License
	{
		public byte[] licenseData;

		public BinaryLicense(byte[] data)
		{
			this.licenseData = data;
		}

		public override string LicenseKey
		{
			get
			{
				string result;
				if (this.licenseData == null)
				{
					result = "";
				}
				else
				{
					result = o.g(this.licenseData, 0, this.licenseData.Length);
				}
				return result;
			}
		}

		public override void Dispose()
		{
			this.licenseData = null;
		}
	}
}
