/*
 * Holds a 32-byte key for an iz engine, taken either from a password through FromKey or from a
 * decoded key string through TryCreate. AlgorithmName reports which path supplied the key:
 * "AES256PKNEW" for a decoded key and "AES256PK" for a password.
 */
using System; using QueryRewriting;
namespace QueryRewriting {
internal sealed class Aes256PkCipher : Cipher
{
private readonly byte[] key;

private readonly iz engine;

private readonly bool isNewFormat;

private Aes256PkCipher(byte[] key, bool isNewFormat)
{
this.engine = new iz();
this.key = key;
this.isNewFormat = isNewFormat;
}

public static Aes256PkCipher FromKey(string password)
{
byte[] derived = Cipher.c(password, 48);
byte[] keyBytes = new byte[32];
ArrayCopier.Y(derived, 0, keyBytes, 0, 32);
Aes256PkCipher cipher = new Aes256PkCipher(keyBytes, false);
return cipher;
}

/// <summary>
/// Uses the first 32 bytes of vl(password) when it returns at least 32. A shorter or null result,
/// or any exception from vl, falls back to FromKey on the same string. Example: 48 decoded bytes
/// keep bytes 0 to 31, while 20 bytes fall back.
/// </summary>
public static Aes256PkCipher TryCreate(string password)
{
try
{
byte[] decoded = StringUtil2.vl(password);
bool tooShort = decoded == null || decoded.Length < 32;
if (!tooShort)
{
byte[] keyBytes = new byte[32];
ArrayCopier.Y(decoded, 0, keyBytes, 0, 32);
Aes256PkCipher cipher = new Aes256PkCipher(keyBytes, true);
return cipher;
}
}
catch (Exception)
{
}
Aes256PkCipher result = Aes256PkCipher.FromKey(password);
return result;
}

public override string AlgorithmName()
{
string result = this.isNewFormat ? "AES256PKNEW" : "AES256PK";
return result;
}

public override string Encrypt(string value)
{
byte[] data = StringUtil2.gl(value, "utf-8");
byte[] encrypted = this.engine.b(this.key, data);
string result = StringUtil2.vq(encrypted);
return result;
}

public override string Decrypt(string value)
{
byte[] data = StringUtil2.vl(value);
byte[] decrypted = this.engine.W(this.key, data);
string result = StringUtil2.gD(decrypted, "utf-8");
return result;
}

public override void Dispose()
{
}
}}
