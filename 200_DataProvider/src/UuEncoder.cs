/*
 * Passes a byte array through a PackageForwarder set up with text settings and returns the bytes
 * it produces; null input is returned as it is.
 */
namespace DataProvider
{
	internal class UuEncoder
	{
		public UuEncoder()
		{
		}

		public static byte[] Encode(byte[] data, int mode)
		{
			return EncodeWithOptions(data, mode, null, null, null, null);
		}

		public static byte[] EncodeWithOptions(byte[] data, int mode, string hmacKey, string hmacAlgorithm, string hmacVariant, string outputPath)
		{
			if (data == null)
			{
				return data;
			}
			PackageForwarder encoder = new PackageForwarder();
			encoder.Query("GUIAvailable=false");
			// The HMAC key and algorithm settings are sent only when mode is 10, and a variant is
			// joined to the algorithm with a hyphen.
			if (mode == 10)
			{
				if (!StringUtil.IsNullOrEmpty(hmacKey))
				{
					encoder.Query("HMACKey=" + hmacKey);
				}
				if (!StringUtil.IsNullOrEmpty(hmacAlgorithm))
				{
					if (StringUtil.IsNullOrEmpty(hmacVariant))
					{
						encoder.Query("HMACAlgorithm=" + hmacAlgorithm);
					}
					else
					{
						encoder.Query("HMACAlgorithm=" + hmacAlgorithm + "-" + hmacVariant);
					}
				}
			}
			// An output path, if given, is set on the encoder together with its flag.
			if (!StringUtil.IsNullOrEmpty(outputPath))
			{
				encoder.SetPath(outputPath);
				encoder.SetFlag(true);
			}
			encoder.Write(data);
			encoder.SetMode(mode);
			encoder.Finish();
			// Mode 0 raises an error, but only after the data has been written and finished.
			if (mode == 0)
			{
				throw new DetailedException("UUdecode", "The UUencoding is not supported.");
			}
			return encoder.ReadBytes();
		}
	}
}
