/*
 * Supplies virtual hooks for settings met while decrypting. In this class each setter does
 * nothing, each getter returns false or an empty string, and only GetDefaultAlgorithm has logic.
 */
using System.Security.Cryptography;

namespace QueryRewriting
{
	internal class CryptoSettings2 : ParseContext, IRecordSetter
	{
		public CryptoSettings2(object owner, object state)
			: base(owner, state)
		{
		}

		public virtual void SetRecordValue(string id, int type, string mimeType)
		{
		}

		public virtual void SetDigestAlgorithm(string algorithm)
		{
		}

		public virtual string GetDefaultAlgorithm()
		{
			// AES256 is the default unless CryptoEngine.IsFipsOrLegacyAllowed() is true, in which
			// case 3DES is returned.
			string algorithm = !CryptoEngine.IsFipsOrLegacyAllowed() ? "AES256" : "3DES";
			return algorithm;
		}

		public virtual void SetOaepEnabled(bool enabled)
		{
		}

		public virtual bool IsOaepEnabled()
		{
			bool enabled = false;
			return enabled;
		}

		public virtual void SetKeyName(string keyName)
		{
		}

		public virtual string GetKeyName()
		{
			string keyName = "";
			return keyName;
		}

		public virtual void SetCarriedKey(string carriedKey)
		{
		}

		public virtual string GetCarriedKey()
		{
			string carriedKey = "";
			return carriedKey;
		}
	}
}
