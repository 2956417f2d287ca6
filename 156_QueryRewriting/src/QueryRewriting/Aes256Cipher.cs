/*
 * Turns a password into a key and an IV, then encrypts or decrypts UTF-8 text with one shared
 * CipherEngine. Each call sets the key, then the IV, then the input on that engine before reading
 * its output. Instances come only from FromPassword, because the constructor is private.
 */
using System; using System.Text; using QueryRewriting;
namespace QueryRewriting {
internal sealed class Aes256Cipher : Cipher
{
private readonly byte[] key;

private readonly byte[] iv;

private readonly CipherEngine engine;

private Aes256Cipher(byte[] key, byte[] iv)
{
this.engine = new CipherEngine();
this.engine.dCi(1);
this.engine.dCC(3);
this.key = key;
this.iv = iv;
}

public static Aes256Cipher FromPassword(string password)
{
// Bytes 0 to 31 of the returned array become the key and bytes 32 to 47 the IV, so the array must
// hold at least 48 bytes.
byte[] derived = Cipher.c(password, 48);
byte[] keyBytes = new byte[32];
byte[] ivBytes = new byte[16];
ArrayCopier.Y(derived, 0, keyBytes, 0, 32);
ArrayCopier.Y(derived, 32, ivBytes, 0, 16);
Aes256Cipher cipher = new Aes256Cipher(keyBytes, ivBytes);
return cipher;
}

public override string AlgorithmName()
{
string text = "AES256";
return text;
}

public override string Encrypt(string value)
{
byte[] data = StringUtil2.gl(value, "utf-8");
this.engine.Y(this.key);
this.engine.b(this.iv);
this.engine.I(data);
byte[] encrypted = this.engine.l();
string result = StringUtil2.vq(encrypted);
return result;
}

public override string Decrypt(string value)
{
byte[] data = StringUtil2.vl(value);
this.engine.Y(this.key);
this.engine.b(this.iv);
this.engine.I(data);
// Decrypt differs from Encrypt only by this Uf call between loading the input and reading the
// output.
this.engine.Uf();
byte[] decrypted = this.engine.l();
string result = StringUtil2.gD(decrypted, "utf-8");
return result;
}

public override void Dispose()
{
}
}}
