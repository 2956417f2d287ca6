/*
 * Encrypts or decrypts a byte stream block by block with the cipher named AES256, CBC mode and
 * zero padding, and stores its settings in a compact property record. The constructor fixes the
 * direction and fills the first eight IV bytes. SetProperties and GetProperties move the cycle
 * count, salt and IV in and out. Either SetKey or DeriveKeyFromPassword must supply key before Run
 * builds the transform and streams input to output.
 */
using System;
using System.Security.Cryptography;
using System.Text;
namespace QueryRewriting
{
using CryptographicException = System.Security.Cryptography.CryptographicException;
internal sealed class AesCoder : CoderBase
{
#region Fields
private bool encrypt;
private byte[] key;
/// <summary>
/// Run reads and transforms in 16-byte units, the AES block size.
/// </summary>
private int blockSize = 16;
/// <summary>
/// Key derivation hashes 2^cyclesPower rounds, so 19 gives 524,288. SetProperties rejects values
/// above 24.
/// </summary>
private int cyclesPower = 19;
/// <summary>
/// Only the first ivSize bytes of this 16-byte IV are generated or serialized. GetProperties zeroes
/// the rest.
/// </summary>
private byte[] iv = new byte[16];
private int ivSize = 8;
private int saltSize = 0;
private byte[] salt = StringUtil.E;
#endregion
public AesCoder(bool encrypt)
	: base(116459265L)
{
	this.encrypt = encrypt;
	try
	{
		GenerateIv();
	}
	catch (CryptographicException ex)
	{
		throw new InteropException(ex);
	}
}

/// <exception cref="System.IO.IOException"/>
public override void Run()
{
IByteSource @in = w(0);
IByteSink @out = e(0);
try
{
// The cipher name, CBC mode, iv, key and zero padding are each handed to CipherRegistry before a
// transform exists, so iv and key must already hold their final values.
SymmetricAlgorithm algorithm = CipherRegistry.v("AES256");
CipherRegistry.h(algorithm, CipherMode.CBC);
CipherRegistry.X(algorithm, iv);
CipherRegistry.F(algorithm, key);
CipherRegistry.D(algorithm, PaddingMode.Zeros);
ICryptoTransform transform = null;
if (encrypt)
transform = algorithm.CreateEncryptor();
else
transform = algorithm.CreateDecryptor();
byte[] input = new byte[blockSize];
byte[] output = new byte[blockSize];
// Full 16-byte reads go through TransformBlock, and the first short read ends the loop. For 40
// input bytes, two blocks of 16 are transformed and 8 bytes are left for TransformFinalBlock.
int read = @in.Read(input, 0, blockSize);
while (read == blockSize)
{
int produced = 0;
try
{
produced = transform.TransformBlock(input, 0, read, output, 0);
}
catch (Exception ex)
{
throw new InteropException(ex);
}

// Writes only the count the transform reports, which may differ from read.
@out.Write(output, 0, produced);
read = @in.Read(input, 0, blockSize);
}

if (read > 0)
{
try
{
output = transform.TransformFinalBlock(input, 0, read);
}
catch (Exception ex)
{
throw new InteropException(ex);
}

@out.Write(output, 0, output.Length);
}
}
catch (CryptographicException ex)
{
throw new InteropException(ex);
}
}

public override bool CanPassThrough()
{
bool result = true;
return result;
}

public override byte[] GetProperties()
{
// Bytes past ivSize are cleared so the in-memory IV matches the one SetProperties rebuilds from
// the record.
for (int index = ivSize; index < iv.Length; ++index)
iv[index] = unchecked((byte)(unchecked((int)(0x00))));
cyclesPower = 19;
ByteBuffer3 buffer = new ByteBuffer3();
// The low six bits hold cyclesPower, bit 7 flags a salt and bit 6 flags an IV. Cycle power 19 with
// an 8-byte IV and no salt gives 0x13 | 0x40 = 0x53.
byte first = unchecked((byte)(cyclesPower | (saltSize == 0 ? 0 : 1) << 7 | (ivSize == 0 ? 0 : 1) << 6))
;
buffer.JC((int)first);
if (saltSize == 0 && ivSize == 0)
{
byte[] result = buffer.X();
return result;
}

// Each size is stored minus one in a nibble, and the flag bit adds the one back on read. ivSize 8
// becomes 7, so the record is 0x53, 0x07 and then eight IV bytes.
byte saltByte = unchecked((byte)(saltSize == 0 ? 0 : saltSize - 1));
byte ivByte = unchecked((byte)(ivSize == 0 ? 0 : ivSize - 1));
byte sizes = unchecked((byte)(saltByte << 4 | ivByte));
buffer.JC((int)sizes);
if (saltSize > 0)
{
buffer.oq(salt, 0, saltSize);
}

if (ivSize > 0)
{
buffer.oq(iv, 0, ivSize);
}

byte[] properties = buffer.X();
return properties;
}

public override void SetProperties(byte[] properties)
{
// saltSize and cyclesPower restart at zero and salt and iv are cleared, so a record without flag
// bits yields no salt and an all-zero IV.
saltSize = 0;
cyclesPower = 0;
for (int index = 0; index < salt.Length; index++)
salt[index] = unchecked((byte)(unchecked((int)(0x00))));
for (int index = 0; index < iv.Length; index++)
iv[index] = unchecked((byte)(unchecked((int)(0x00))));
int offset = 0;
if (properties.Length < 1)
throw new InteropException("Invalid AES properties");
byte first = properties[offset];
cyclesPower = first & 63;
if (cyclesPower > 24)
throw new InteropException("Unsupported AES key derivation cycles");
// Either flag bit means a sizes byte follows. Each size is its flag bit plus its nibble, so 0x53,
// 0x07 yields saltSize 0 and ivSize 1 + 7 = 8.
if ((first & unchecked((int)(0xC0))) != 0)
{
if (properties.Length < 2)
throw new InteropException("Invalid AES properties");
saltSize = first >> 7 & 1;
ivSize = first >> 6 & 1;
offset++;
byte sizes = properties[offset];
saltSize += sizes >> 4;
ivSize += sizes & 15;
offset++;
// Rejects an IV larger than the 16-byte array, or a record too short for the announced salt and
// IV.
if (ivSize > iv.Length || properties.Length - offset < saltSize + ivSize)
throw new InteropException("Invalid AES properties");
// salt grows when a record announces more salt than it can hold.
if (salt.Length < saltSize)
salt = new byte[saltSize];
int count = 0;
while (count < saltSize)
{
salt[count] = properties[offset];
count++;
offset++;
}

count = 0;
while (count < ivSize)
{
iv[count] = properties[offset];
count++;
offset++;
}
}
}

private void GenerateIv()
{
ByteBuffer3 buffer = new ByteBuffer3();
HashAlgorithm hash = CipherRegistry.T("sha-1");
byte[] data = null;
using (RandomNumberGenerator random = RandomNumberGenerator.Create())
{
byte[] seed = new byte[4];
// Each of 1000 rounds feeds buffer contents and four random bytes, masked to a non-negative value,
// into the hash. Afterwards the first ivSize bytes of the result fill iv.
for (int round = 0; round < 1000; round++)
{
buffer.JC((int)default(DateTime).Ticks);
data = buffer.X();
hash.TransformBlock(data, 0, data.Length, data, 0);
random.GetBytes(seed);
long value = BitConverter.ToInt32(seed, 0) & 0x7FFFFFFF;
for (int shift = 0; shift < 8; shift++)
{
value >>= shift * 8;
buffer.JC((int)value);
}

data = buffer.X();
hash.TransformBlock(data, 0, data.Length, data, 0);
}
}

hash.TransformFinalBlock(StringUtil.E, 0, 0);
data = CipherRegistry.R(hash);
for (int index = 0; index < ivSize; index++)
iv[index] = data[index];
}

public void SetKey(byte[] value)
{
key = value;
}

public byte[] GetKey()
{
byte[] result = key;
return result;
}

public void DeriveKeyFromPassword()
{
HashAlgorithm hash = CipherRegistry.T("sha256");
byte[] password = null;
password = System.Text.Encoding.Unicode.GetBytes(liz);
byte[] output = null;
// TransformBlock copies its input into output, so output must hold both the whole password and the
// 8-byte counter.
if (password.Length <= 8)
output = new byte[8];
else
output = new byte[password.Length];
// With cyclesPower capped at 24 by SetProperties, the int shift stays in range and the maximum is
// 16,777,216 rounds.
long rounds = 1 << cyclesPower;
byte[] counter = new byte[8];
for (long round = 0; round < rounds; round++)
{
hash.TransformBlock(password, 0, password.Length, output, 0);
hash.TransformBlock(counter, 0, 8, output, 0);
// Increments the 8-byte little-endian counter with carry. A byte that wraps from 0xFF to 0 carries
// into the next one, so 0xFF, 0x00 becomes 0x00, 0x01.
for (int index = 0; index < 8; index++)
{
if ((++counter[index] & unchecked((int)(0xFF))) != 0)
break;
}
}

// An empty final block closes the hash before key is assigned from it.
hash.TransformFinalBlock(StringUtil.E, 0, 0);
key = CipherRegistry.R(hash);
}
}
}
