/*
 * Encrypts and decrypts strings with StringCrypto under a fixed password. Values pass through xW
 * before encryption, and decrypted bytes pass through xy afterward. AlgorithmName reports
 * "PASSWORD".
 */
using System; using QueryRewriting;
namespace QueryRewriting {
internal sealed class PasswordCipher : Cipher
{
private readonly string password;

public PasswordCipher(string password)
{
this.password = password;
}

public static PasswordCipher Create(string password)
{
PasswordCipher result = new PasswordCipher(password);
return result;
}

public override string AlgorithmName()
{
string text = "PASSWORD";
return text;
}

public override string Encrypt(string value)
{
string text = StringCrypto.Encrypt(this.password, StringUtil2.xW(value));
string result = text;
return result;
}

public override string Decrypt(string value)
{
string text = StringUtil2.xy(StringCrypto.DecryptBytes(this.password, value));
string result = text;
return result;
}

public override void Dispose()
{
}
}}
