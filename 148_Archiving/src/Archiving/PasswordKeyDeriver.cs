using System;
using System.Security.Cryptography;

namespace Archiving
{
	using System;

	/// <summary>
	/// Represets PBE (PBKDF1 or PBKDF2) Parameters. </summary>
	/// RFC 7518, 4.8.  Key Encryption with PBES2
	/// RFC 2898 (Password-Based Cryptography Specification Version 2.0)
	sealed class PasswordKeyDeriver : AuthenticatorBase
	{
#region private fields
		/// <summary> Password that's encrypted. </summary>
		private TextBuffer password = new TextBuffer();

		/// <summary> Salt.</summary>
		private TextBuffer salt = new TextBuffer();

		/// <summary> Derived key.</summary>
		private TextBuffer derivedKey = new TextBuffer();
#endregion

		/// <summary>
		/// Hash Function.
		/// </summary>
		private int m_hmac;

		/// <summary>
		/// Iteration count.
		/// </summary>
		private int iterationCount;

		/// <summary>
		/// Key length in bits.
		/// </summary>
		private int keyLength;

		/// <summary>
		/// PBE Type to be used. PBKDF1 or PBKDF2.
		/// </summary>
		private int derivationMode;

		/// <summary> Determines whether the derived key has been computed.</summary>
		private bool derived;

		/// <summary> If set, an empty password is allowed.</summary>
		private bool allowEmptyPassword;

		/// <summary>
		/// Parent settings object.
		/// </summary>
		protected internal KeyDerivationBase ParentSettings = null;

		/// <summary>
		/// Constructs a PasswordKeyDeriver instance.
		/// </summary>
		/// <param name="param1">Parent settings object.</param>
		/// <param name="param2">Object passed to the base class.</param>
		public PasswordKeyDeriver(System.Object param1, System.Object param2):base(param2)
		{
			if (param1 is KeyDerivationBase)
				ParentSettings = (KeyDerivationBase)param1;

			// Defaults are hash 0 (HMACSHA1), 10000 iterations, a 1024-bit key and mode 1, which
			// is PBKDF2.
			this.m_hmac = 0;
			this.iterationCount = 10000;
			this.keyLength = 1024;
			this.derivationMode = 1;
			allowEmptyPassword = false;

			ClearState();
		}

		/// <summary> Sets the HMAC method (digest function).</summary>
		public  void  SetHashAlgorithm(int var_kh)
		{
			this.m_hmac = var_kh;
		}

		/// <summary> Gets the HMAC method (digest function).</summary>
		public int GetHashAlgorithm()
		{
			int var_kh = this.m_hmac;
			return var_kh;
		}

		/// <summary> Sets the PBES2 option.</summary>
		public void  SetDerivationMode(int var_kh)
		{
			derivationMode = var_kh;
		}
		
		/// <summary> Gets the PBES2 option.</summary>
		public int GetDerivationMode()
		{
			int var_kh = derivationMode;
			return var_kh;
		}
        /// <summary> Sets the iteration count.</summary>
        public void SetIterationCount(int var_kh)
        {
            iterationCount = var_kh;
        }

        /// <summary> Gets the iteration count.</summary>
        public int GetIterationCount()
        {
            int var_kh = iterationCount;
            return var_kh;
        }

        /// <summary> Sets the key length.</summary>
        public void  SetKeyLength(int var_kh)
		{
			keyLength = var_kh;
		}

        /// <summary> Gets the key length.</summary>
        public int GetKeyLength()
        {
            int var_kh = keyLength;
            return var_kh;
        }

		/// <summary> Gets the password as byte array.</summary>
        public byte[] GetPassword()
        {
            byte[] kh = password.P();
            return kh;
        }

        /// <summary> Sets the password as byte array.</summary>
        public void  SetPassword(byte[] var_kh)
		{
			password.dRp(var_kh);
		}
		
		
		/// <summary> Sets the salt as byte array.</summary>
        public void  SetSalt(byte[] var_kh)
		{
			salt.dRp(var_kh);
		}
		
		/// <summary> Gets the salt as byte array.</summary>
        public byte[] GetSalt()
        {
            byte[] kh = salt.P();
            return kh;
        }

		/// <summary> Gets the derived key as byte array.</summary>
        public byte[] GetDerivedKey()
        {
            // Once derived is set, an encoded copy is returned and the stored key is kept.
            if (derived)
            {
                TextBuffer buffer = new TextBuffer();
                JoseEncodingHelper.AppendHash(derivedKey.P(), derivedKey.j(), buffer);
                return buffer.P();
            }
            byte[] kh = derivedKey.P();
            return kh;
        }

		/// <summary> Gets whether the derived key has been computed.</summary>
        public bool IsDerived()
        {
            bool kh = derived;
            return kh;
        }

        /// <summary> Sets whether the derived key has been computed.</summary>
        public void SetDerived(bool var_kh)
        {
            derived = var_kh;
        }
		
		/// <summary> Gets whether an empty password is allowed.</summary>
        public bool AllowsEmptyPassword()
        {
            bool kh = allowEmptyPassword;
            return kh;
        }
		/// <summary> Sets whether an empty password is allowed.</summary>
        public void  SetAllowEmptyPassword(bool var_kh)
		{
			allowEmptyPassword = var_kh;
		}

        /// <summary> Resets the settings.</summary>
        public void  ResetState()
        {
            ClearState();
        }
		
        /// <summary> Starts computaing the key. </summary>
        public void Derive()
        {
            // Validate runs first, so bad settings throw before any derivation work is done.
            Validate();

            try
            {
                // Mode 1 is PBKDF2; any other mode that passes Validate goes to PBKDF1. The key
                // length is in bits, so 1024 gives 128 bytes.
                if (derivationMode == 1)
                    derivedKey.dRp(IntegerConverter.H(GetHashName(m_hmac), password.P(), salt.P(), iterationCount, keyLength / 8));
                else
                {
                    // eeh is checked only on the PBKDF1 path, which is refused with that message
                    // when it is set.
                    if (eeh) throw new EdiException("FIPS does not support this algorithm.");
                    // PBKDF1 takes the password as a string, while PBKDF2 takes it as bytes.
                    derivedKey.dRp(Pbkdf1.C(iterationCount, GetHashName(m_hmac), password.y(), salt.P(), keyLength / 8, false));
                }
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                // Cryptographic errors are mapped to code 117, keeping the original message.
                throw new EdiException(117, e.Message);
            }
        }


        protected internal override string ResolvePassword(ConfigItem var_kh)
        {
            // Only the AllowEmptyPassword setting is handled here; every other name goes to the
            // base class.
            if (var_kh.dCh("AllowEmptyPassword"))
            {
                if (var_kh.dlz())
                    return System.Convert.ToString(AllowsEmptyPassword());
                else
                    SetAllowEmptyPassword(var_kh.dSi());
            }
            else
                return base.ResolvePassword(var_kh);

            // A set call returns an empty string, while a get call returns the current value as
            // "True" or "False".
            return "";
        }
        /// <summary> Initializes the member variables.</summary>
        protected internal void  ClearState()
        {
            password.D();
            salt.D();
            derivedKey.D();
            derived = false;
        }

        /// <summary> Checks the validity of the parameters.
        /// </summary>
        ///
		/// <exception cref="EdiException">If the parameters are invalid.</exception>

		private void  Validate()
		{
			// Check the password.

			if (!(allowEmptyPassword || (password.j() > 0)))
			{
                throw new EdiException(116, "No password specified.");
			}

			// Check key length

			if (keyLength % 8 != 0 || keyLength < 1)
			{
                throw new EdiException(108, "Invalid key length, the value must be divisible by 8.");
			}

			// Check PBES2 type

			if (derivationMode == 0)
			{
				// Hash function must be SHA1, MD5 or MD2.

				if (m_hmac != 7 && m_hmac != 8 && m_hmac != 9)
				{
                    throw new EdiException(118, "Invalid hash algorithm for PBKDF1.");
				}
				
				// If hash funcion is MD5 or MD2, key length must be 128.
				else if ((m_hmac == 8 || m_hmac == 9) && keyLength > 128)
				{
                    throw new EdiException(108, "Invalid key length, the maximum value is 128.");
				}
				// If hash function is SHA1, key length must be 160.
				else if (m_hmac == 7 && keyLength > 160)
				{
					throw new EdiException(108, "Invalid key length, the maximum value is 160.");
				}
			}
			else if (derivationMode == 1)
			{
				// Hash function cannot be SHA1, MD5 or MD2.

				if (m_hmac == 7 || m_hmac == 8 || m_hmac == 9)
				{
                    throw new EdiException(118, "Invalid hash algorithm for PBKDF2.");
				}
			}
		}

		/// <summary>
		/// Codes 0 to 6 are HMAC names used by PBKDF2 and 7 to 9 are plain digests used by PBKDF1;
		/// an unknown code gives an empty name.
		/// </summary>
		string GetHashName(int m_hmac)
		{
			switch (m_hmac)
			{
				case 0: return "HMACSHA1";
				case 1: return "HMACSHA224";
				case 2: return "HMACSHA256";
				case 3: return "HMACSHA384";
				case 4: return "HMACSHA512";
				case 5: return "HMACMD5";
				case 6: return "HMACRIPEMD160";
				case 7: return "SHA1";
				case 8: return "MD5";
				case 9: return "MD2";
			}
			return "";
		}
	}
}
