/*
 * Carries the client side of a GSS login exchange. Encrypt builds the outgoing tokens: the first
 * call produces a cached four-field offer ending with the user name, and later calls wrap the
 * token produced by the shared SecurityCredentials. ProcessResponse and ReadSessionInfo parse
 * server replies and store the server token that feeds the next Encrypt. When ReadSessionInfo
 * reads a session key, it marks the exchange as authenticated.
 */
using System.Security.Cryptography;

namespace SapHanaConnector;

internal sealed class GssAuthenticator : AuthMethod
{
	private byte[] initialToken;

	private byte[] serverToken;

	private SecurityCredentials credentials;

	private byte[] sessionKey;

	private bool authenticated = false;

	public GssAuthenticator(SecurityCredentials credentials)
	{
		this.credentials = credentials;
	}

	public bool IsAuthenticated()
	{
		bool result = authenticated;
		return result;
	}

	private byte[] GetUserNameBytes()
	{
		byte[] result = PropertyHelper.GetBytes(credentials.GetIdentity().GetName(), "utf-8");
		return result;
	}

	/// <summary>
	/// Packs the fields as a two-byte big-endian count, followed by each field with a length
	/// prefix: one byte for lengths up to 250, otherwise 0xFF plus a two-byte big-endian length.
	/// For fields of 3 and 300 bytes, the size is 2 + (1+3) + (3+300) = 309.
	/// </summary>
	private byte[] EncodeFields(params byte[][] fields)
	{
		int size = 2;
		for (int i = 0; i < fields.Length; i++)
		{
			byte[] field = fields[i];
			size += field.Length;
			if (field.Length > 250)
			{
				size += 2;
			}
			size++;
		}
		byte[] output = new byte[size];
		int count = fields.Length;
		output[1] = (byte)count;
		output[0] = (byte)(count >> 8);
		int position = 2;
		foreach (byte[] field in fields)
		{
			if (field.Length > 250)
			{
				output[position++] = byte.MaxValue;
				output[position] = (byte)(field.Length >> 8);
				output[position + 1] = (byte)field.Length;
				position += 2;
			}
			else
			{
				output[position++] = (byte)field.Length;
			}
			for (int j = 0; j < field.Length; j++)
			{
				output[position] = field[j];
				position++;
			}
		}
		byte[] result = output;
		return result;
	}

	internal override byte[] Encrypt(byte[] token)
	{
		byte[] output;
		if (initialToken == null)
		{
			byte[][] fields = new byte[4][]
			{
				PropertyHelper.GetBytes(GetKerberosOid().Value, "utf-8"),
				new byte[1] { 1 },
				null,
				null
			};
			Oid legacyOid = GetLegacyKerberosOid();
			fields[2] = PropertyHelper.GetBytes(legacyOid.Value, "utf-8");
			fields[3] = GetUserNameBytes();
			initialToken = EncodeFields(fields);
			output = initialToken;
		}
		else
		{
			// If the caller's token starts with the byte 3, the credentials get an empty input;
			// otherwise they get the token saved from the last server reply.
			if (token[0] == 3)
			{
				credentials.SetInputToken(new byte[0]);
			}
			else
			{
				credentials.SetInputToken(serverToken);
			}
			byte[] outputToken = credentials.GetOutputToken();
			byte[][] fields = new byte[3][]
			{
				PropertyHelper.GetBytes(GetKerberosOid().Value, "utf-8"),
				token,
				outputToken
			};
			output = EncodeFields(fields);
		}
		return output;
	}

	/// <summary>
	/// Only a three-field reply is parsed. Field type 6 carries a server token that uses the same
	/// 0xFF length escape as EncodeFields. Type 7 carries the session key that sets the
	/// authenticated flag.
	/// </summary>
	internal void ReadSessionInfo(IValueStream stream, int length)
	{
		int count = stream.ReadInt16();
		if (count == 3)
		{
			int nameLength = stream.ReadByte();
			stream.ReadBytes(nameLength);
			stream.ReadByte();
			int fieldType = stream.ReadByte();
			if (fieldType == 6)
			{
				int tokenLength = stream.ReadByte();
				if (tokenLength == byte.MaxValue)
				{
					tokenLength = (stream.ReadByte() << 8) | stream.ReadByte();
				}
				serverToken = stream.ReadBytes(tokenLength);
			}
			if (fieldType == 7)
			{
				int keyLength = stream.ReadByte();
				sessionKey = stream.ReadBytes(keyLength);
				authenticated = true;
			}
		}
	}

	internal override void ProcessResponse(IValueStream stream)
	{
		ResponseStream response = (ResponseStream)(object)stream;
		response.ReadInt16();
		// Unlike ReadSessionInfo, this length is a single byte with no 0xFF escape.
		int length = response.ReadByte();
		serverToken = response.ReadBytes(length);
	}

	internal override string GetName()
	{
		string result = "GSS";
		return result;
	}

	public static Oid GetKerberosOid()
	{
		Oid result = new Oid("1.2.840.113554.1.2.2");
		return result;
	}

	public static Oid GetLegacyKerberosOid()
	{
		Oid result = new Oid("1.2.840.113554.1.2.2.1");
		return result;
	}

	internal override byte[] ComputeHash(string password)
	{
		return null;
	}

	internal override byte[] GetChallenge()
	{
		byte[] result = serverToken;
		return result;
	}
}
