/*
 * Turns an algorithm name and a key string into an object that encrypts and decrypts strings, with
 * DBB.p choosing among three implementations. DBr and DBn build fixed-length key material through
 * DBB.L, and each keeps one cipher object (OCA or GC) for its whole lifetime. DBi passes its
 * stored password to iS on every call instead. Text from SZ is meant to go back through Gx on an
 * instance built from the same algorithm and key. HB does nothing in all three, so instances hold
 * nothing that needs freeing.
 */
using System;
using Microsoft.Win32;


namespace dxo220r
{
    /// <summary>
    /// Base class which defines the algorithm to encrypt / decrypt content.
    /// </summary>
    abstract class DBB
    {

	public static byte[] v = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

	/// <summary>
	/// Generates a <see cref="DBB"/> according to the specified algorithm,
	/// using passed key to initialize it. If the specified algorithm is not
	/// known, null is returned.
	/// </summary>
	/// <param name="algorithm"></param>
	/// <param name="key"></param>
	/// <returns><see cref="DBB"/></returns>
	public static DBB p(string algorithm, string key)
	{

        // Names are matched one after another with ordinal, case-sensitive equality, so "aes256"
        // falls through to null. A null algorithm throws NullReferenceException on this first
        // Equals call.
        bool isOther = !algorithm.Equals("AES256");

	    if (!isOther)
	    {

		    return DBr.J(key);
	    }
	    else {

            isOther = !algorithm.Equals("AES256PK");

		    if (!isOther)
		    {
			    return DBn.i(key);
		    }
		    else {
				
                // AES256PKNEW goes to DBn.X, which can still return an instance whose HA reports
                // AES256PK when the key cannot supply 32 bytes directly.
                isOther = !algorithm.Equals("AES256PKNEW");

			    if (!isOther)
			    {
				    return DBn.X(key);
			    }
			    else {

                    isOther = !algorithm.Equals("PASSWORD");

				    if (!isOther)
				    {
				    	return DBi.N(key);
				    } else {

					    // Unknown names give null rather than an exception, so callers must check
					    // the result before using it.
					    return null;
				    }
			    }
		    }
	    }
	}


	/// <summary>
	/// Due to AES encryption requirement, this method pads or truncates the original key
	/// to the specified length.
	/// If key length is less than the specified length, remaining bytes are set as 0x00.
	/// If key length is equal or longer than the specified length, its first bytes are used. 
	/// </summary>
	/// <param name="key">Key to be truncated or padded</param>
	/// <param name="length">Length of the resulting key</param>
	/// <returns>new key, truncated or padded into the specified length</returns>
	public static byte[] L(string key, int length)
	{

	    byte[] keyBytes = nG.Bl(key);

	    // The new array starts zero-filled, and that supplies the padding: a key yielding 5 bytes
	    // with length 48 gives those 5 bytes followed by 43 zero bytes.
	    byte[] result = new byte[length];

	    // Clamping the count keeps Array.Copy inside both arrays; a key yielding 60 bytes with
	    // length 48 copies only its first 48 bytes.
	    int count = keyBytes.Length > length ? length : keyBytes.Length;

	    Array.Copy(keyBytes, 0, result, 0, count);

	    return result;
	}

	/// <summary>
	/// Returns the encrypted version of the passed string.
	/// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	public abstract string SZ(string value);

	/// <summary>
	/// Returns decrypted information.
	/// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	public abstract string Gx(string value);


	/// <summary>
	/// Returns the name of the algorithm implemented by this class.
	/// </summary>
	/// <returns></returns>
	public abstract string HA();


	/// <summary>
	/// Frees up any resources related to this instance.
	/// </summary>
	public abstract void HB();

    }

    /// <summary>
    /// Implements the AES256 algorithm, deriving key and iv from the passed key.
    /// </summary>
    sealed class DBr : DBB
    {

	  public override string HA()
	  {
		  return "AES256";
	  }

      /// <summary>
      /// Generate an instance based on the passed key.
      /// The key is padded or truncated to 48 bytes; the first 32 bytes are used as key
      /// and the remaining 16 bytes as iv.
      /// </summary>
      /// <param name="key"></param>
      /// <returns><see cref="DBr"/></returns>
      public static DBr J(string key)
      {

        // Key and iv are cut from one 48-byte buffer. For a key yielding 40 bytes, keyPart holds
        // bytes 0-31, and ivPart holds bytes 32-39 followed by 8 zero bytes.
        byte[] keyBytes = DBB.L(key, 48);

          byte[] keyPart = new byte[32];
          byte[] ivPart = new byte[16];

          Array.Copy(keyBytes, 0, keyPart, 0, 32); 
          Array.Copy(keyBytes, 32, ivPart, 0, 16);

          DBr result = new DBr(keyPart, ivPart);

          return result;

      }

      private DBr(byte[] key, byte[] iv)
      {

          this.cipher = new OCA();

          // W(1) and h(3) are applied only once, here; SZ and Gx set just the key, the iv and the
          // data on each call.
          this.cipher.W(1);
          this.cipher.h(3);

          this.key = key;
          this.iv = iv;
      }


      public override string SZ(string value) {

        byte[] data = nG.Su(value, "utf-8");

        // Key and iv are loaded again before each call, so every call starts from the same key and
        // iv.
        this.cipher.M(this.key);
        this.cipher.T(this.iv);

        this.cipher.i(data);

        byte[] encrypted = this.cipher.p();

        string result = nG.Sp(encrypted);

        return result;

      }

      public override string Gx(string value)
      {

        // Unlike SZ, the input is converted with the one-argument nG.Su overload; utf-8 is used
        // only to read the decrypted bytes.
        byte[] data = nG.Su(value);

        this.cipher.M(this.key);
        this.cipher.T(this.iv);

        this.cipher.i(data);
        // Calling d() before p() is the only step that differs from the SZ sequence.
        this.cipher.d();

        byte[] decrypted = this.cipher.p();

        string result = nG.SR(decrypted, "utf-8");

        return result;

      }

      private readonly byte[] key;
      private readonly byte[] iv;
      private readonly OCA cipher;


      public override void HB()
      {
      }


    }


    /// <summary>
    /// Implements the AES256PK algorithm, using a 256bits private key.
    /// </summary>
    sealed class DBn : DBB
    {

	public override string HA()
	{
		return (this.isNew) ? "AES256PKNEW" : "AES256PK";
	}

      /// <summary>
      /// Generate an instance based on the passed key.
      /// The key is padded or truncated and its first 32 bytes are used.
      /// </summary>
      /// <param name="key"></param>
      /// <returns><see cref="DBn"/></returns>
      public static DBn i(string key)
      {

        // The key is padded to 48 bytes as in DBr, but only the first 32 are kept, so keys that
        // differ only in bytes 32-47 give the same cipher key.
        byte[] keyBytes = DBB.L(key, 48);

        byte[] keyPart = new byte[32];

        Array.Copy(keyBytes, 0, keyPart, 0, 32); 

        DBn result = new DBn(keyPart, false);

        return result;

      }

      public static DBn X(string key)
      {

	    try {

		    // The one-argument nG.Su conversion is tried first. Any exception it throws is
		    // swallowed and leads to the fallback below.
		    byte[] keyBytes = nG.Su(key);

		    // A null or short result also falls back. For example, a key converting to 20 bytes
		    // yields DBn.i(key), whose HA reports AES256PK rather than AES256PKNEW.
		    if ((keyBytes != null) && (keyBytes.Length >= 32))
		    {

	    		byte[] keyPart = new byte[32];
			
		    	Array.Copy(keyBytes, 0, keyPart, 0, 32); 
			
		    	DBn result = new DBn(keyPart, true);

		    	return result;
		    }
	    } catch (Exception) {}
	
	    return DBn.i(key);

      }

      private DBn(byte[] key, bool forNew)
      {
          this.cipher = new GC();
          this.key = key;
          this.isNew = forNew;

      }


      public override string SZ(string value)
      {

        byte[] data = nG.Su(value, "utf-8");

       byte[] encrypted = this.cipher.i(this.key, data);

        string result = nG.Sp(encrypted);

        return result;

      }

      public override string Gx(string value) {

        byte[] data = nG.Su(value);

       byte[] decrypted = this.cipher.b(this.key, data);

        string result = nG.SR(decrypted, "utf-8");

        return result;

      }

      private readonly byte[] key;
      private readonly GC cipher;
	
        private readonly bool isNew;

      public override void HB()
      {
      }


    }


    /// <summary> PASSWORD based encryption
    /// 
    /// </summary>

    sealed class DBi:DBB
    {

	private readonly string password;

	public DBi(string key)
	{
	    this.password = key;
	}

	public static DBi N(string key)
	{
	    DBi result = new DBi(key);
	    return result;
	}


	public override string HA()
	{
		return "PASSWORD";
	}

	public override string SZ(string value) {

	    // Encryption runs nG.Bd before iS.h, and Gx reverses the order with iS.X followed by
	    // nG.BT.
	    string result = iS.h(this.password, nG.Bd(value));

	    return result;
	  }

	public override string Gx(string value)
	{
	    string result = nG.BT(iS.X(this.password, value));
	    return result;
	}

	public override void HB()	{
	    
	    return ;
	}
    }
}
