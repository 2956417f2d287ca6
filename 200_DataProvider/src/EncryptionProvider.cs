/*
 * Encrypts and decrypts strings behind one abstract type, choosing the implementation from an
 * algorithm name. Create maps each accepted name to a provider built from the secret. DeriveKey
 * turns the secret into fixed-length material, which the AES providers slice into a key and, for
 * Aes256Provider, an IV. The AES providers return Base64 text from Encrypt and reverse it in
 * Decrypt with the same key.
 */
using System;
using System.Data;
using System.Transactions;

namespace DataProvider
{
  internal abstract class EncryptionProvider
  {
    public abstract string Name ();
    public abstract string Encrypt (string text);
    public abstract string Decrypt (string text);
    public abstract void Flush ();
    
    /// <summary>
    /// Names are matched exactly and case-sensitively. An unrecognised name returns null, so
    /// callers must check the result. A null algorithm throws NullReferenceException from Equals.
    /// </summary>
    public static EncryptionProvider Create (string algorithm, string secret) {
      EncryptionProvider provider;
      if (algorithm.Equals ("AES256")) {
        provider = Aes256Provider.Create (secret);
      }
      else if (algorithm.Equals ("AES256PK")) {
        provider = Aes256PkProvider.Create (secret);
      }
      else if (algorithm.Equals ("AES256PKNEW")) {
        provider = Aes256PkProvider.CreateFromKey (secret);
      }
      else if (algorithm.Equals ("PASSWORD")) {
        provider = PasswordProvider.Create (secret);
      }
      else {
        provider = null;
      }
      return provider;
    }
    
    /// <summary>
    /// The secret's key bytes fill the start of a zero-initialised array of the requested length
    /// and are truncated when longer. For example, a 20-byte secret with length 48 fills bytes 0 to
    /// 19 and leaves 20 to 47 at zero, while a 60-byte secret keeps only its first 48 bytes.
    /// </summary>
    public static byte[] DeriveKey (string secret, int length) {
      byte[] source = StringUtil.GetKeyBytes (secret);
      byte[] key = new byte[length];
      int count = source.Length > length ? length : source.Length;
      Clock.ArrayCopy (source, 0, key, 0, count);
      return key;
    }
    
    protected EncryptionProvider () {
    }
    
    public static byte[] Salt = new byte[]{0, 0, 0, 0, 0, 0, 0, 0};
  }
  
  internal sealed class Aes256Provider : EncryptionProvider
  {
    private readonly byte[] key;
    private readonly byte[] iv;
    private readonly SslKeyProvider cipher;
    
    private Aes256Provider (byte[] key, byte[] iv) {
      cipher = new SslKeyProvider ();
      cipher.SetMode (1);
      cipher.SetPadding (3);
      this.key = key;
      this.iv = iv;
    }
    
    /// <summary>
    /// Bytes 0 to 31 of the 48 derived bytes become the AES key, and bytes 32 to 47 become the IV.
    /// </summary>
    public static Aes256Provider Create (string secret) {
      byte[] material = DeriveKey (secret, 48);
      byte[] key = new byte[32];
      byte[] iv = new byte[16];
      Clock.ArrayCopy (material, 0, key, 0, 32);
      Clock.ArrayCopy (material, 32, iv, 0, 16);
      return new Aes256Provider (key, iv);
    }
    
    public override string Name () {
      return "AES256";
    }
    
    /// <summary>
    /// Key, IV and input are set again on the one cipher object before every result, because the
    /// same object serves both Encrypt and Decrypt. Text is encoded as UTF-8 before encryption, and
    /// the output is Base64.
    /// </summary>
    public override string Encrypt (string text) {
      byte[] input = StringUtil.GetBytes (text, "utf-8");
      cipher.SetKey (key);
      cipher.SetIV (iv);
      cipher.SetInput (input);
      byte[] output = cipher.GetResult ();
      return StringUtil.ToBase64 (output);
    }
    
    public override string Decrypt (string text) {
      byte[] input = StringUtil.FromBase64 (text);
      cipher.SetKey (key);
      cipher.SetIV (iv);
      cipher.SetInput (input);
      cipher.Decrypt ();
      byte[] output = cipher.GetResult ();
      return StringUtil.GetString (output, "utf-8");
    }
    
    public override void Flush () {
    }
  }
  
  internal sealed class Aes256PkProvider : EncryptionProvider
  {
    private readonly byte[] key;
    private readonly AuthenticatedCipher cipher;
    private readonly bool isNewFormat;
    
    private Aes256PkProvider (byte[] key, bool isNewFormat) {
      cipher = new AuthenticatedCipher ();
      this.key = key;
      this.isNewFormat = isNewFormat;
    }
    
    /// <summary>
    /// Only the first 32 of the 48 derived bytes are used, and no separate IV is kept.
    /// </summary>
    public static Aes256PkProvider Create (string secret) {
      byte[] material = DeriveKey (secret, 48);
      byte[] key = new byte[32];
      Clock.ArrayCopy (material, 0, key, 0, 32);
      return new Aes256PkProvider (key, false);
    }
    
    /// <summary>
    /// The secret is treated as a Base64 key: 32 or more decoded bytes give a new-format provider
    /// that uses the first 32. A shorter or undecodable secret, or any exception while decoding,
    /// falls back to Create, which derives the key from the secret text and reports AES256PK.
    /// </summary>
    public static Aes256PkProvider CreateFromKey (string secret) {
      try {
        byte[] decoded = StringUtil.FromBase64 (secret);
        if (decoded != null && decoded.Length >= 32) {
          byte[] key = new byte[32];
          Clock.ArrayCopy (decoded, 0, key, 0, 32);
          return new Aes256PkProvider (key, true);
        }
      }
      catch (Exception) {
      }
      return Create (secret);
    }
    
    public override string Name () {
      return isNewFormat ? "AES256PKNEW" : "AES256PK";
    }
    
    public override string Encrypt (string text) {
      byte[] input = StringUtil.GetBytes (text, "utf-8");
      byte[] output = cipher.Encrypt (key, input);
      return StringUtil.ToBase64 (output);
    }
    
    public override string Decrypt (string text) {
      byte[] input = StringUtil.FromBase64 (text);
      byte[] output = cipher.Decrypt (key, input);
      return StringUtil.GetString (output, "utf-8");
    }
    
    public override void Flush () {
    }
  }
  
  internal sealed class PasswordProvider : EncryptionProvider
  {
    private readonly string password;
    
    public PasswordProvider (string password) {
      this.password = password;
    }
    
    public static PasswordProvider Create (string password) {
      return new PasswordProvider (password);
    }
    
    public override string Name () {
      return "PASSWORD";
    }
    
    /// <summary>
    /// Text passes through StringUtil.EncodeText before encryption. Decrypt reverses the steps,
    /// decrypting first and decoding second.
    /// </summary>
    public override string Encrypt (string text) {
      return Cipher.Encrypt (password, StringUtil.EncodeText (text));
    }
    
    public override string Decrypt (string text) {
      return StringUtil.DecodeText (Cipher.Decrypt (password, text));
    }
    
    public override void Flush () {
    }
  }
}
