using System;

namespace Compression
{
	/// <summary>
	/// An abstract handler that supplies the passphrase of a key.
	/// </summary>
	internal abstract class PgpKeyHandler : ByteDefaults
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="owner"></param>
		public PgpKeyHandler(object owner) : base(owner)
		{
		}

		/// <summary>
		/// Called before the secret key is unlocked.
		/// </summary>
		/// <param name="keyData">Key data of the current key.</param>
		/// <param name="keyId">Key id of the current key.</param>
		/// <param name="result">Index 0 holds the passphrase on entry and the passphrase to use on return.</param>
		public abstract void ImportKeys(string keyData, string keyId, string[] result);
	}
}
