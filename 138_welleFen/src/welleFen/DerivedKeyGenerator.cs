using System;
using System.Security.Cryptography;

namespace welleFen
{
	/// <summary>
  /// Provides the ability to generate Derived Key Tokens in support of
  /// WS-Security protocol requirements.
	/// </summary>
  internal sealed class DerivedKeyGenerator
  {

    //*************************************************************************
    //*  DerivedKeyGenerator
		/// <summary>
		/// Creates the generator for the given secret.
		/// </summary>
		/// <param name="key_src">The secret the keys are derived from.</param>
		//*************************************************************************
		internal DerivedKeyGenerator(byte[] key_src)
		{
      m__key = new byte[key_src.Length];
      Cil.C(key_src, 0, m__key, 0, key_src.Length);
		}

    //*************************************************************************
    //*  GetDerivedKey
		/// <summary>
		/// Derives a key from the secret, a label and a nonce.
		/// </summary>
		/// <param name="label_src">The label.</param>
		/// <param name="nonce_src">The nonce.</param>
		/// <param name="key_len_int">The key length in bits.</param>
		/// <returns>The derived key.</returns>
		//*************************************************************************
		public byte[] GetDerivedKey(byte[] label_src, byte[] nonce_src, System.Int32 key_len_int)
    {
      PShashGenerator __p = new PShashGenerator(m__key, label_src, nonce_src);
      byte[] bytes_return = __p.computePShash(key_len_int, 0);
      return bytes_return;
    }


    private byte[] m__key;

	}

}
