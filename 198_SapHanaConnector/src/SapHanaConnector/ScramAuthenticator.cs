/*
 * Implements the client side of a SCRAMSHA256 or SCRAMPBKDF2SHA256 login. Encrypt supplies a
 * 64-byte client key that is made once and reused. ProcessResponse stores the server's salt,
 * server key and iteration count. ComputeHash combines these with the password into a client
 * proof, so the three calls must happen in that order.
 */
namespace SapHanaConnector;

internal sealed class ScramAuthenticator : AuthMethod
{
	private byte[] clientKey;

	private byte[] salt;

	private byte[] serverKey;

	private readonly bool usePbkdf2;

	private int iterations = 0;

	public ScramAuthenticator(bool usePbkdf2)
	{
		this.usePbkdf2 = usePbkdf2;
	}

	public ScramAuthenticator()
		: this(usePbkdf2: false)
	{
	}

	internal override byte[] Encrypt(byte[] data)
	{
		byte[] key;
		if (clientKey != null)
		{
			key = clientKey;
		}
		else
		{
			// The key is generated on first use and cached, so the key sent to the server matches
			// the one later mixed into the proof.
			Pbkdf2Hasher hasher = new Pbkdf2Hasher();
			hasher.SetLength(64);
			hasher.Generate();
			clientKey = hasher.GetBytes();
			key = clientKey;
		}
		return key;
	}

	internal override void ProcessResponse(IValueStream stream)
	{
		// Fields arrive as length-prefixed byte strings in a fixed order: salt, server key, then
		// the iteration count read as an Int32. Any further fields are read and discarded.
		int count = ReadHelpers.ReadSmallInt(stream);
		for (int i = 0; i < count; i++)
		{
			int length = stream.ReadByte();
			byte[] field = stream.ReadBytes(length);
			if (i == 0)
			{
				salt = field;
			}
			if (i == 1)
			{
				serverKey = field;
			}
			if (i == 2)
			{
				iterations = ValueReader.ReadInt32(field, 0);
			}
		}
	}

	internal override string GetName()
	{
		string result;
		if (usePbkdf2)
		{
			result = "SCRAMPBKDF2SHA256";
		}
		else
		{
			result = "SCRAMSHA256";
		}
		return result;
	}

	internal override byte[] ComputeHash(string password)
	{
		byte[] bytes = PropertyHelper.GetBytes(password, "utf-8");
		int count = 1;
		// With one proof the output is 35 bytes: a two-byte big-endian count, a length byte of 32,
		// then the proof at offset 3 (2 + 0 + 1 + 0).
		byte[] output = new byte[2 + 33 * count];
		WriteHelpers.PutInt16BE(output, 0, count);
		for (int i = 0; i < count; i++)
		{
			byte[] proof = ComputeClientProof(salt, password, bytes, clientKey, serverKey, usePbkdf2, iterations);
			output[2 + i * 33] = 32;
			BufferHelper.Copy(proof, 0, output, 2 + i + 1 + i * 32, proof.Length);
		}
		return output;
	}

	internal override byte[] GetChallenge()
	{
		byte[] result = serverKey;
		return result;
	}

	/// <summary>
	/// Derives a salted password, either by PBKDF2 or as an HMAC of the salt keyed by the password
	/// bytes. That value is hashed into the proof key, and the proof key is hashed again into the
	/// stored key. The salt, server key and client key are signed in that order with the stored
	/// key, and the signature is XORed with the proof key byte by byte.
	/// </summary>
	protected internal static byte[] ComputeClientProof(byte[] salt, string password, byte[] passwordBytes, byte[] clientKey, byte[] serverKey, bool usePbkdf2, int iterations)
	{
		HmacSha256 hash = new HmacSha256();
		hash.SetAlgorithm(2);
		hash.SetHexEncoding(false);
		int saltLength = salt.Length;
		int clientKeyLength = clientKey.Length;
		int serverKeyLength = serverKey.Length;
		byte[] saltedPassword = null;
		if (usePbkdf2)
		{
			saltedPassword = DeriveKey(salt, password, iterations, 256);
		}
		else
		{
			saltedPassword = ComputeHmac(salt, passwordBytes, hash);
		}
		hash.SetInput(saltedPassword);
		hash.Compute();
		byte[] proofKey = hash.GetResult();
		hash.SetInput(proofKey);
		hash.Compute();
		byte[] storedKey = hash.GetResult();
		byte[] message = new byte[saltLength + clientKeyLength + serverKeyLength];
		BufferHelper.Copy(salt, 0, message, 0, saltLength);
		BufferHelper.Copy(serverKey, 0, message, saltLength, serverKeyLength);
		BufferHelper.Copy(clientKey, 0, message, saltLength + serverKeyLength, clientKeyLength);
		byte[] signature = ComputeHmac(message, storedKey, hash);
		byte[] proof = new byte[signature.Length];
		for (int i = signature.Length - 1; i >= 0; i--)
		{
			proof[i] = (byte)(signature[i] ^ proofKey[i]);
		}
		byte[] result = proof;
		return result;
	}

	private static byte[] DeriveKey(byte[] salt, string password, int iterations, int keyLength)
	{
		Pbkdf2Deriver deriver = new Pbkdf2Deriver();
		deriver.SetAlgorithm(2);
		deriver.SetMode(1);
		deriver.SetKeyLength(keyLength);
		deriver.SetSalt(salt);
		deriver.SetPassword(password);
		deriver.SetIterations(iterations);
		deriver.Compute();
		byte[] result = deriver.GetResult();
		return result;
	}

	/// <summary>
	/// Uses the standard HMAC construction with a 64-byte block. A key longer than a block is
	/// hashed first, then the inner and outer pads of 0x36 and 0x5C are XORed with the key bytes.
	/// </summary>
	private static byte[] ComputeHmac(byte[] data, byte[] key, HmacSha256 hash)
	{
		if (key.Length > 64)
		{
			hash.Update(key);
			hash.Compute();
			key = hash.GetResult();
		}
		byte[] innerPad = new byte[64];
		byte[] outerPad = new byte[64];
		for (int i = 0; i < 64; i++)
		{
			innerPad[i] = 54;
			outerPad[i] = 92;
		}
		for (int i = key.Length - 1; i >= 0; i--)
		{
			innerPad[i] ^= key[i];
			outerPad[i] ^= key[i];
		}
		byte[] block = new byte[data.Length + 64];
		BufferHelper.Copy(innerPad, 0, block, 0, 64);
		BufferHelper.Copy(data, 0, block, 64, data.Length);
		hash.SetInput(block);
		hash.Compute();
		data = hash.GetResult();
		block = new byte[data.Length + 64];
		BufferHelper.Copy(outerPad, 0, block, 0, 64);
		BufferHelper.Copy(data, 0, block, 64, data.Length);
		hash.SetInput(block);
		hash.Compute();
		byte[] result = hash.GetResult();
		return result;
	}
}
