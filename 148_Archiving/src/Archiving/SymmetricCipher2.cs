using System;
using System.IO;
namespace Archiving
{
	/// <summary>
	/// Wraps a DesCipher and exposes its settings and transforms, rethrowing every EdiException
	/// from the setters and transforms as ClientException. Status and progress go to an optional
	/// host.
	/// </summary>
	internal class SymmetricCipher2 : ICipherBase, ICipherOptions, System.IDisposable
	{
		public SymmetricCipher2():this(null)
		{
		}
		
		public SymmetricCipher2(ICipherHost host):this(host, null)
		{
		}
				
		private DesCipher cipher = null;
		
		private ICipherHost host = null;
		
		/// <summary>
		/// When no owner is given the wrapper passes itself as the owner to the inner DesCipher.
		/// </summary>
		public SymmetricCipher2(ICipherHost host, System.Object owner):base()
		{
			if (owner == null)
				owner = this;
			this.host = host;
			// Every setting is reset to a fixed starting value: mode 0, empty password, key, IV,
			// salt, charset and algorithm name, disabled, padding 0, flag off. An EdiException
			// during this setup is swallowed, so construction never fails on it.
			try
			{
				this.cipher = new DesCipher(this, owner);
				this.cipher.b(0);
				this.cipher.e("");
				this.cipher.w(new byte[]{});
				this.cipher.n(new byte[]{});
				this.cipher.c(new byte[]{});
				this.cipher.Yn("");
				this.cipher.A("");
				this.cipher.U(false);
				this.cipher.s(0);
				this.cipher.t(false);
			}
			catch (EdiException e)
			{
			}
		}
		
		public void  Dispose()
		{
			// The null check and the reset to null make a second Dispose call do nothing.
			if (cipher != null)
			{
				cipher.Dispose();
				cipher = null;
			}
		}
		
		/// <summary>
		/// Gets the enum value of the operation mode used by this encryptor/decryptor.
		/// </summary>
		/// <returns>Integer which is an Enum value for the operation mode used by this encryptor/decryptor.</returns>
		/// <remarks>Range: 0 to 7.</remarks>
		public virtual int GetModeIndex()
		{
			return cipher.I();
		}
		
		/// <summary>
		/// Gets the enum string value of the operation mode used by this encryptor/decryptor.
		/// </summary>
		/// <returns>String containing the enum value of the operation mode used by this encryptor/decryptor.
		/// </returns>
		/// <remarks>Possible return values:
		/// 
		/// CBC
		/// ECB
		/// OFB
		/// CFB
		/// CTS
		/// 8OFB
		/// 8CFB
		/// 
		/// Range: "CBC" to "8CFB".</remarks>
		public virtual System.String GetModeName()
		{
			System.String result;
			try
			{
				int temp_int;
				temp_int = GetModeIndex();
				// Index 6 has no name here, so a mode index of 6 reaches the default branch and
				// throws even though the documented range is 0 to 7.
				switch (temp_int)
				{
					
					case 0: 
						result = "CBC";
						break;
					
					case 1: 
						result = "ECB";
						break;
					
					case 2: 
						result = "OFB";
						break;
					
					case 3: 
						result = "CFB";
						break;
					
					case 4: 
						result = "CTS";
						break;
					
					case 5: 
						result = "8OFB";
						break;
					
					case 7: 
						result = "8CFB";
						break;
					
					default: 
						// This EdiException is caught just below and rethrown as ClientException,
						// like every other error raised in this method.
						throw new EdiException("The Enum value '" + temp_int + "' is invalid.");
					
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return result;
		}
		
		/// <summary>
		/// Sets the enum value of the operation mode used by this encryptor/decryptor.
		/// </summary>
		/// <param name="v">Integer containing an Enum value for the operation mode used by this 
		/// encryptor/decryptor.</param>
		/// <remarks>Range: 0 to 7.</remarks>
		public virtual void  SetModeIndex(int v)
		{
			try
			{
				this.cipher.b(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Sets the enum string value of the operation mode used by this encryptor/decryptor.
		/// </summary>
		/// <param name="v">String containing an Enum value for the operation mode used by this 
		/// encryptor/decryptor.</param>
		/// <remarks>Possible input values:
		/// 
		/// CBC
		/// ECB
		/// OFB
		/// CFB
		/// CTS
		/// 8OFB
		/// 8CFB
		/// 
		/// Range: "CBC" to "8CFB".
		/// 
		/// Default value: "CBC".</remarks>
		public virtual void  SetModeName(System.String v)
		{
			try
			{
				if (v == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Matching ignores case, so "cbc" and "CBC" both select index 0. "8CFB" maps to 7,
				// not 6, to stay in step with GetModeName.
				switch (v.ToUpper())
				{
					
					case "CBC": 
						SetModeIndex(0);
						break;
					
					case "ECB": 
						SetModeIndex(1);
						break;
					
					case "OFB": 
						SetModeIndex(2);
						break;
					
					case "CFB": 
						SetModeIndex(3);
						break;
					
					case "CTS": 
						SetModeIndex(4);
						break;
					
					case "8OFB": 
						SetModeIndex(5);
						break;
					
					case "8CFB": 
						SetModeIndex(7);
						break;
					
					default: 
						throw new EdiException("The Enum string value '" + v + "' is invalid.");
					
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual System.String GetPassword()
		{
			return this.cipher.q();
		}
		
		public virtual void  SetPassword(System.String v)
		{
			try
			{
				this.cipher.e(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual byte[] GetIv()
		{
			return this.cipher.V();
		}
		
		public virtual void  SetKey(byte[] v)
		{
			try
			{
				this.cipher.w(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  SetKey(byte[] v, int offset, int length)
		{
			try
			{
				// Only the range from offset for length bytes is handed to the cipher as the key.
				// For example, offset 2 and length 8 on a 16-byte array take bytes 2 through 9.
				this.cipher.w(ByteConverter.BQ(v, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  SetKeyText(System.String v)
		{
			try
			{
				// The text is turned into bytes through the cipher's current ov() setting, so any
				// charset change should be made before the key text is set.
				this.cipher.w(TextCodec2.V(v, cipher.ov()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual byte[] GetKey()
		{
			return this.cipher.j();
		}
		
		public virtual void  SetIv(byte[] v)
		{
			try
			{
				this.cipher.n(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  SetIv(byte[] v, int offset, int length)
		{
			try
			{
				// Takes the same offset and length slice as SetKey before it becomes the IV.
				this.cipher.n(ByteConverter.BQ(v, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  SetIvText(System.String v)
		{
			try
			{
				// Encoded with the same ov() setting as SetKeyText, so the charset has to be set
				// first here too.
				this.cipher.n(TextCodec2.V(v, cipher.ov()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual byte[] GetSalt()
		{
			return this.cipher.O();
		}
		
		public virtual void  SetSalt(byte[] v)
		{
			try
			{
				this.cipher.c(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  SetSalt(byte[] v, int offset, int length)
		{
			try
			{
				this.cipher.c(ByteConverter.BQ(v, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  SetSaltText(System.String v)
		{
			try
			{
				// Salt text goes through the same ov() encoding as the key and IV text.
				this.cipher.c(TextCodec2.V(v, cipher.ov()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual System.String GetCharset()
		{
			return this.cipher.jO();
		}
		
		public virtual void  SetCharset(System.String v)
		{
			try
			{
				this.cipher.Yn(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual System.String GetAlgorithmName()
		{
			return this.cipher.P();
		}
		
		public virtual void  SetAlgorithmName(System.String v)
		{
			try
			{
				this.cipher.A(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual byte[] GetDigest()
		{
			return this.cipher.H();
		}
		
		public virtual bool IsEnabled()
		{
			bool result;
			result = this.cipher.Z();
			return result; 
		}
		
		public virtual void  SetEnabled(bool v)
		{
			try
			{
				this.cipher.U(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Gets the enum value of the padding scheme used by this encryptor/decryptor.
		/// </summary>
		/// <returns>Integer which is the Enum value of the padding scheme used by this encryptor/decryptor.
		/// </returns>
		/// <remarks>Range: 0 to 4.</remarks>
		public virtual int GetPaddingIndex()
		{
			return this.cipher.c();
		}
		
		/// <summary>
		/// Gets the enum string value of the padding scheme used by this encryptor/decryptor.
		/// </summary>
		/// <returns>String containing the Enum value of the padding scheme used by this encryptor/decryptor.
		/// </returns>
		/// <remarks>Possible return values:
		/// 
		/// PKCS7
		/// ZEROS
		/// NONE
		/// ANSIX923
		/// ISO10126
		/// 
		/// Range: "PKCS7" to "ISO10126".</remarks>
		public virtual System.String GetPaddingName()
		{
			System.String result;
			try
			{
				int temp_int;
				temp_int = this.GetPaddingIndex();
				// Unlike the mode list, this mapping has no gaps: 0 through 4 each have a name and
				// any other value throws.
				switch (temp_int)
				{
					
					case 0: 
						result = "PKCS7";
						break;
					
					case 1: 
						result = "ZEROS";
						break;
					
					case 2: 
						result = "NONE";
						break;
					
					case 3: 
						result = "ANSIX923";
						break;
					
					case 4: 
						result = "ISO10126";
						break;
					
					default: 
						throw new EdiException("The Enum value '" + temp_int + "' is invalid.");
					
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return result;
		}
		
		/// <summary>
		/// Sets the enum value of the padding scheme used by this encryptor/decryptor.
		/// </summary>
		/// <param name="v">Integer containing an Enum value for the padding scheme used by this 
		/// encryptor/decryptor.</param>
		/// <remarks>Range: 0 to 4.</remarks>
		public virtual void  SetPaddingIndex(int v)
		{
			try
			{
				this.cipher.s(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Sets the enum string value of the padding scheme used by this encryptor/decryptor.
		/// </summary>
		/// <param name="v">String containing an Enum value for the padding scheme used by this 
		/// encryptor/decryptor.</param>
		/// <remarks>Possible input values:
		/// 
		/// PKCS7
		/// ZEROS
		/// NONE
		/// ANSIX923
		/// ISO10126
		/// 
		/// Range: "PKCS7" to "ISO10126".
		/// 
		/// Default value: "PKCS7".</remarks>
		public virtual void  SetPaddingName(System.String v)
		{
			try
			{
				if (v == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Case-insensitive like SetModeName, and a null name is turned down before ToUpper
				// can be called on it.
				switch (v.ToUpper())
				{
					
					case "PKCS7": 
						SetPaddingIndex(0);
						break;
					
					case "ZEROS": 
						SetPaddingIndex(1);
						break;
					
					case "NONE": 
						SetPaddingIndex(2);
						break;
					
					case "ANSIX923": 
						SetPaddingIndex(3);
						break;
					
					case "ISO10126": 
						SetPaddingIndex(4);
						break;
					
					default: 
						throw new EdiException("The Enum string value '" + v + "' is invalid.");
					
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual bool GetFlag()
		{
			bool result;
			result = cipher.n();
			return result; 
		}
		
		public virtual void  SetFlag(bool v)
		{
			try
			{
				this.cipher.t(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual System.String Transform(System.String inputString)
		{
			try
			{
				return this.cipher.ddB(inputString);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  Finish()
		{
			try
			{
				this.cipher.jF();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual byte[] EncryptBlock(byte[] inputData, bool ignoreNewlines)
		{
			try
			{
				return this.cipher.V(inputData, ignoreNewlines);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  Reset()
		{
			try
			{
				this.cipher.jm();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual byte[] DecryptBlock(byte[] inputData, bool ignoreNewlines)
		{
			try
			{
				return this.cipher.s(inputData, ignoreNewlines);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  ClearState()
		{
			try
			{
				this.cipher.jw();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  EncryptStream(System.IO.Stream output)
		{
			try
			{
				// The stream is cast to NativeStream, so a Stream of any other type throws
				// InvalidCastException, and that exception is not wrapped as ClientException.
				this.cipher.YU((NativeStream) output);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  DecryptStream(System.IO.Stream output)
		{
			try
			{
				// Has the same NativeStream cast requirement as EncryptStream.
				this.cipher.YD((NativeStream) output);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  NotifyStatus(int status, System.String message)
		{
			// With no host, status messages are dropped without any error.
			if (host != null)
			{
				host.V(status, message);
			}
		}
		
		public virtual void  NotifyProgress(long position, int progress)
		{
			// With no host, progress updates are dropped without any error.
			if (host != null)
			{
				host.n(position, progress);
			}
		}
	}
}
