/*
 * Turns an inner byte stream into an encrypted CMS message that callers read as a stream,
 * encrypting the data as it goes. The constructor does the up-front work. It encrypts one random
 * content key for each recipient certificate, builds the enveloped structure (or the authenticated
 * variant when isGcm is set), encodes it, and splits the encoding into a header and a trailer.
 * Reads then pull from FillBuffer, a state machine. It emits the header, then the inner data
 * encrypted in chunks of up to 64 KiB, each in its own octet-string wrapper, and then the trailer
 * with any GCM tag written in.
 */
using System;
using System.Security.Cryptography;

namespace ConnectionProperties;

internal sealed class CmsEncryptingStream : ByteStream
{
	private ICryptoTransform encryptor = null;
	private ILogSink log = null;
	private ByteStream innerStream = null;
	private byte[] outBuffer = null;
	/// <summary>
	/// Bytes carried into the next content chunk: first the contentPrefix bytes, then the held-back
	/// tail of each read, which TransformFinalBlock encrypts at the end.
	/// </summary>
	private byte[] pending = new byte[0];
	private int position = 0;
	private int length = 0;
	private byte[] header = null;
	private byte[] trailer = null;
	/// <summary>
	/// FillBuffer state: 0 emits the header, 1 emits encrypted content, 2 emits the trailer, and 3
	/// is end of stream, where FillBuffer leaves length at 0.
	/// </summary>
	private int state = 0;
	/// <summary>
	/// Its text is converted to bytes and placed ahead of the inner stream's data, so it is
	/// encrypted as part of the content.
	/// </summary>
	private string contentPrefix = "";
	private bool isGcm = false;

	internal CmsEncryptingStream(ByteStream fis, string compressionOption, NodeList encryptCerts, int numCerts, string encryptAlg, int encryptBits, bool useOAEP, string oaepDigest, string mgf1Digest, string oaepParams, int appendType, ILogSink aLog)
	{
		innerStream = fis;
		contentPrefix = compressionOption;
		log = aLog;
		// These three OIDs select the GCM path throughout: a 12-byte IV, authenticated attributes,
		// a reserved tag field and the AEAD cipher.
		isGcm = encryptAlg == "2.16.840.1.101.3.4.1.6" || encryptAlg == "2.16.840.1.101.3.4.1.26" || encryptAlg == "2.16.840.1.101.3.4.1.46";
		RecipientInfo[] recipients = new RecipientInfo[numCerts];
		IrP[] publicKeys = new IrP[numCerts];
		for (int i = 0; i < numCerts; i++)
		{
			// A null entry among the first numCerts certificates aborts the constructor before any
			// key is generated.
			if (encryptCerts[i] == null)
			{
				throw new EdiException(10202, "Certificate " + (i + 1) + " was null.");
			}
			recipients[i] = new RecipientInfo();
			recipients[i].t(((CertificateEntry)encryptCerts[i]).QQ());
			string keyAlgorithmOid = recipients[i].G.J.J.J.fhf;
			if (StringUtil.Ai(keyAlgorithmOid, "1.2.840.10040.4.1"))
			{
				throw new EdiException(10199, "The encryption certificate is a DSA certificate and cannot be used for encryption. Please specify an RSA certificate.");
			}
			publicKeys[i] = recipients[i].G.J.G;
		}
		// IV length is 16 bytes for OIDs under the 2.16.840.1.101.3.4.1 arc and 8 bytes for the
		// others, then 12 bytes when isGcm is set.
		byte[] iv = new byte[(!encryptAlg.StartsWith("2.16.840.1.101.3.4.1", StringComparison.Ordinal)) ? 8 : 16];
		if (isGcm)
		{
			iv = new byte[12];
		}
		byte[][] encryptedKeys = new byte[numCerts][];
		// For the OIDs mapped below to 3des, des and rc4, the caller's encryptBits is replaced by
		// a fixed size. For the rest it must be a multiple of 8 and gives the key length, e.g. 256
		// bits gives a 32-byte key.
		if (encryptAlg.Equals("1.2.840.113549.3.7"))
		{
			encryptBits = 192;
		}
		else if (encryptAlg.Equals("1.3.14.3.2.7"))
		{
			encryptBits = 64;
		}
		else if (encryptAlg.Equals("1.2.840.113549.3.4"))
		{
			encryptBits = 128;
		}
		if (encryptBits % 8 != 0)
		{
			throw new EdiException(10194, "Illegal encryption key size.");
		}
		byte[] contentKey = new byte[encryptBits / 8];
		RandomSource random = new RandomSource();
		random.FillRandom(iv);
		random.FillRandom(contentKey);
		// oaepHash is written into the OAEP parameters of every recipient. It stays EmptyBytes.f
		// unless useOAEP is set and oaepParams is non-empty.
		byte[] oaepHash = EmptyBytes.f;
		for (int j = 0; j < numCerts; j++)
		{
			object keyParameters = null;
			// EC recipients get an EcKeyPair built from the key algorithm's parameter OID and the
			// public key value; every other key is treated as RSA and built from its modulus and
			// exponent.
			if (CryptoFactory.nz(recipients[j].G.J).Equals("IdEcPublicKey"))
			{
				EcKeyPair ecKey = new EcKeyPair();
				ecKey.i(((Irm)recipients[j].G.J.J.y).fhf);
				ecKey.N(publicKeys[j].a);
				keyParameters = ecKey;
			}
			else
			{
				keyParameters = new RSAParameters
				{
					Modulus = ((RsaKeyHolder)publicKeys[j]).s.a,
					Exponent = ((RsaKeyHolder)publicKeys[j]).k.a
				};
			}
			try
			{
				if (useOAEP && !StringUtil.Gp(oaepParams))
				{
					WriteLog(aLog, 2, "OAEPParams: " + oaepParams, "ENCRYPT");
					oaepHash = StringUtil.i(8, StringUtil.kI(oaepParams));
				}
				// The defaults are applied inside the loop but persist after the first pass: an
				// empty digest becomes sha1, and an empty MGF1 digest copies the OAEP digest.
				if (StringUtil.Gp(oaepDigest))
				{
					oaepDigest = "sha1";
				}
				if (StringUtil.Gp(mgf1Digest))
				{
					mgf1Digest = oaepDigest;
				}
				// Each recipient gets the same content key, encrypted under its own public key.
				encryptedKeys[j] = CipherFactory.r(keyParameters, contentKey, useOAEP, oaepHash, oaepDigest, mgf1Digest);
			}
			catch (CryptographicException ex)
			{
				throw new EdiException(ex, 10220, "Unable to encrypt data");
			}
		}
		CmsDocument document = new CmsDocument();
		// Both the document content type and the enveloped-data class switch on isGcm.
		document.a.fhf = (isGcm ? "1.2.840.113549.1.9.16.1.23" : "1.2.840.113549.1.7.3");
		Izw envelopedData = (isGcm ? new Izz() : new Izw());
		envelopedData.o.k = 0;
		for (int k = 0; k < numCerts; k++)
		{
			WriteLog(aLog, 1, "Encrypting with certificate: \"" + CryptoFactory.nC(((CertificateEntry)encryptCerts[k]).QS()) + "\"", "ENCRYPT");
			Izx recipient = new Izx();
			recipient.hal.a = encryptedKeys[k];
			// When appendType is 0, the recipient is identified by fields copied from the parsed
			// certificate under choice 0. Any other value uses choice 2 with the certificate's
			// Qb() value.
			bool useKeyIdentifier = appendType != 0;
			if (!useKeyIdentifier)
			{
				recipient.J.k = 0;
				recipient.g.s = recipients[k].G.K;
				recipient.g.s.N = recipients[k].G.K.N;
				recipient.g.L = recipients[k].G.han;
				recipient.g.L.e = recipients[k].G.han.a;
			}
			else
			{
				recipient.J.k = 2;
				recipient.n.a = ((CertificateEntry)encryptCerts[k]).Qb();
			}
			// The key-encryption OID follows useOAEP. With OAEP, the parameters carry the OAEP
			// digest, the MGF1 digest and oaepHash under a fixed source OID.
			recipient.m.J.fhf = (useOAEP ? "1.2.840.113549.1.1.7" : "1.2.840.113549.1.1.1");
			recipient.m.y = new IrA();
			if (useOAEP)
			{
				Izy oaepParameters = new Izy();
				oaepParameters.G = new IzB();
				oaepParameters.G.J.fhf = DigestOidMap.N(oaepDigest);
				oaepParameters.f = new Ngy();
				if (StringUtil.Gp(mgf1Digest))
				{
					mgf1Digest = oaepDigest;
				}
				oaepParameters.f.G.J.fhf = DigestOidMap.N(mgf1Digest);
				oaepParameters.hak = new IzB();
				oaepParameters.hak.J.fhf = "1.2.840.113549.1.1.9";
				Irj pSourceValue = new Irj();
				pSourceValue.a = oaepHash;
				oaepParameters.hak.y = pSourceValue;
				recipient.m.y = oaepParameters;
			}
			envelopedData.Q.k(recipient);
		}
		envelopedData.h.d.fhf = "1.2.840.113549.1.7.1";
		envelopedData.h.M.J.fhf = encryptAlg;
		IrP contentParameters = null;
		// Content-encryption parameters: the rc2 OID stores the IV and the key bits, GCM stores
		// the 12-byte IV and 16, and other algorithms store the IV alone.
		if (encryptAlg.Equals("1.2.840.113549.3.2"))
		{
			contentParameters = new Izr();
			((Izr)contentParameters).n.a = iv;
			((Izr)contentParameters).k(encryptBits);
		}
		else if (isGcm)
		{
			contentParameters = new IzA();
			((IzA)contentParameters).p.a = iv;
			((IzA)contentParameters).M.k = 16;
		}
		else
		{
			contentParameters = new Irj(iv);
		}
		// The rc4 OID does not get the parameters built above attached.
		if (encryptAlg.Equals("1.2.840.113549.3.4"))
		{
			envelopedData.h.M.y.y(false);
		}
		else
		{
			envelopedData.h.M.y = contentParameters;
		}
		if (isGcm)
		{
			Izz gcmData = (Izz)envelopedData;
			// GCM messages carry authenticated attributes: one holding the data content-type OID
			// and one holding the value set by signingTime.l().
			gcmData.c.y(true);
			Iwm contentTypeAttribute = new Iwm();
			contentTypeAttribute.N.fhf = "1.2.840.113549.1.9.3";
			Irm contentTypeOid = new Irm();
			contentTypeOid.fhf = "1.2.840.113549.1.7.1";
			contentTypeAttribute.I.k(contentTypeOid);
			gcmData.c.k(contentTypeAttribute);
			Iwm signingTimeAttribute = new Iwm();
			signingTimeAttribute.N.fhf = "1.2.840.113549.1.9.5";
			IrH signingTime = new IrH();
			signingTime.l();
			signingTimeAttribute.I.k(signingTime);
			gcmData.c.k(signingTimeAttribute);
			// Sixteen zero bytes reserve room for the tag. FillBuffer's state 2 finds their
			// encoding in the trailer and overwrites them once encryption ends.
			gcmData.m.a = new byte[16];
		}
		document.k.H = envelopedData;
		NeO.y(aLog, envelopedData, "ENCRYPT");
		// The encoding is split at offset encoded.I: the bytes before it become the header and the
		// rest become the trailer, and the encrypted content is streamed between the two.
		IrK encoded = document.o();
		header = StringUtil.V(encoded.x, 0, encoded.I);
		trailer = StringUtil.V(encoded.x, encoded.I, encoded.x.Length - encoded.I);
		System.Security.Cryptography.SymmetricAlgorithm symmetricAlgorithm = null;
		try
		{
			if (encryptAlg.Equals("1.2.840.113549.3.7"))
			{
				symmetricAlgorithm = CipherFactory.C("3des");
			}
			else if (encryptAlg.Equals("1.2.840.113549.3.2"))
			{
				symmetricAlgorithm = CipherFactory.C("rc2");
			}
			else if (encryptAlg.Equals("1.3.14.3.2.7"))
			{
				symmetricAlgorithm = CipherFactory.C("des");
			}
			else if (encryptAlg.Equals("1.2.840.113549.3.4"))
			{
				symmetricAlgorithm = CipherFactory.C("rc4");
			}
			else if (encryptAlg.Equals("2.16.840.1.101.3.4.1.2") || encryptAlg.Equals("2.16.840.1.101.3.4.1.22") || encryptAlg.Equals("2.16.840.1.101.3.4.1.42"))
			{
				symmetricAlgorithm = CipherFactory.C("aes");
			}
			else
			{
				if (!isGcm)
				{
					throw new EdiException(10194, "Unsupported encryption algorithm \"" + encryptAlg + "\".");
				}
				symmetricAlgorithm = CipherFactory.C("aes-gcm");
			}
			WriteLog(aLog, 1, "Using encryption algorithm: \"" + AlgorithmOidMap.GetName(encryptAlg) + "\"", "ENCRYPT");
			if (isGcm)
			{
				// The encoded authenticated attributes are passed to the AEAD cipher along with
				// the key and IV. If their first byte is 161, it is first rewritten to 49, and the
				// rest of the encoding is left as is.
				byte[] authAttributes = ((Izz)envelopedData).c.H();
				if (authAttributes[0] == 161)
				{
					authAttributes[0] = 49;
				}
				CipherFactory.H(symmetricAlgorithm, PaddingMode.None);
				((IAeadCipher)symmetricAlgorithm).y(128);
				encryptor = ((IAeadCipher)symmetricAlgorithm).t(contentKey, iv, authAttributes);
			}
			else
			{
				// Other ciphers use PKCS7 padding, so the final TransformFinalBlock call adds the
				// padding.
				CipherFactory.H(symmetricAlgorithm, PaddingMode.PKCS7);
				encryptor = symmetricAlgorithm.CreateEncryptor(contentKey, iv);
			}
		}
		catch (CryptographicException)
		{
			throw new EdiException(10220, "Unable to encrypt data");
		}
	}

	public override int ReadByte()
	{
		int result;
		// When the buffer is used up, FillBuffer advances the state machine. A length of 0
		// afterwards means end of stream, which is reported as -1.
		if (position >= length)
		{
			FillBuffer();
			if (length <= 0)
			{
				result = -1;
				return result;
			}
		}
		byte[] data = outBuffer;
		int index;
		position = (index = position) + 1;
		result = data[index];
		return result;
	}

	public override int Read(byte[] buffer)
	{
		int result = Read(buffer, 0, buffer.Length);
		return result;
	}

	/// <summary>
	/// Loops across FillBuffer calls until count bytes are copied or the stream ends. At the end,
	/// with nothing copied, it returns 0 rather than -1.
	/// </summary>
	public override int Read(byte[] buffer, int offset, int count)
	{
		int i;
		for (i = 0; i < count;)
		{
			if (position >= length)
			{
				FillBuffer();
			}
			if (length <= 0)
			{
				break;
			}
			int chunk = Math.Min(count - i, length - position);
			ArrayUtil.xL(outBuffer, position, buffer, offset + i, chunk);
			i += chunk;
			position += chunk;
		}
		int result = i;
		return result;
	}

	public override int Available()
	{
		// Counts the buffered output plus what the inner stream reports, clamped at 0.
		int num = length - position + innerStream.Available();
		int result = ((num <= 0) ? 0 : num);
		return result;
	}

	public override void Close()
	{
		innerStream.Close();
	}

	private void FillBuffer()
	{
		// Each call resets position and length. A state that sets nothing leaves length at 0,
		// which callers treat as end of stream.
		length = (position = 0);
		switch (state)
		{
			case 0:
				{
					// State 0 serves a copy of the header and loads the contentPrefix bytes into
					// pending, so they are encrypted ahead of the inner data.
					outBuffer = StringUtil.p(header);
					length = outBuffer.Length;
					state = 1;
					if (contentPrefix.Length > 0)
					{
						pending = StringUtil.kI(contentPrefix);
					}
					break;
				}
			case 1:
				{
					byte[] block = new byte[65536];
					// The new read goes into the 64 KiB block directly after the pending bytes.
					ArrayUtil.xL(pending, 0, block, 0, pending.Length);
					length = innerStream.Read(block, pending.Length, block.Length - pending.Length);
					if (length > 0)
					{
						length += pending.Length;
						// A tail is held back for TransformFinalBlock: the partial last block, or
						// a whole block when the total is aligned. With 16-byte blocks, reading
						// 100 bytes encrypts 96 and keeps 4, while reading 96 encrypts 80 and
						// keeps 16.
						int remainder = length % encryptor.InputBlockSize;
						int keep = ((remainder == 0) ? encryptor.InputBlockSize : remainder);
						length -= keep;
						pending = StringUtil.V(block, length, keep);
						// Everything read was held back, so FillBuffer recurses to read more
						// before anything is emitted.
						if (length == 0)
						{
							FillBuffer();
							break;
						}
						byte[] encrypted = new byte[length];
						try
						{
							length = encryptor.TransformBlock(block, 0, length, encrypted, 0);
						}
						catch (Exception ex)
						{
							throw new SmimeAlertException(10220, "Unknown crypto error: " + EdiException.G(ex));
						}
						// The six extra bytes cover the largest header WriteOctetStringHeader
						// writes: the tag, the length-of-length byte and four length bytes.
						outBuffer = new byte[length + 6];
						int headerLength = WriteOctetStringHeader(outBuffer, length);
						ArrayUtil.xL(encrypted, 0, outBuffer, headerLength, length);
						length += headerLength;
					}
					else
					{
						// Once the inner stream is exhausted, the held-back tail goes through
						// TransformFinalBlock and is wrapped the same way, and the state moves on
						// to the trailer.
						try
						{
							byte[] encrypted = encryptor.TransformFinalBlock(pending, 0, pending.Length);
							outBuffer = new byte[encrypted.Length + 6];
							int headerLength = WriteOctetStringHeader(outBuffer, encrypted.Length);
							ArrayUtil.xL(encrypted, 0, outBuffer, headerLength, encrypted.Length);
							length = headerLength + encrypted.Length;
							state = 2;
						}
						catch (Exception)
						{
							throw new SmimeAlertException(10192, "Could not decode message.");
						}
					}
					break;
				}
			case 2:
				{
					// For an encryptor implementing IHashingTransform, the trailer is searched for
					// the bytes 4, 16 followed by 16 zeros. The tag from GetHash is copied over
					// the zeros at index + 2.
					if (encryptor is IHashingTransform)
					{
						byte[] tag = ((IHashingTransform)encryptor).GetHash();
						byte[] tagPattern = new byte[18];
						tagPattern[0] = 4;
						tagPattern[1] = 16;
						int index = ByteBuffer2.r(trailer, tagPattern);
						ArrayUtil.xL(tag, 0, trailer, index + 2, tag.Length);
					}
					outBuffer = StringUtil.p(trailer);
					length = outBuffer.Length;
					state = 3;
					WriteLog(log, 1, "Encryption complete", "INFO");
					break;
				}
		}
	}

	/// <summary>
	/// Writes tag byte 4 and a DER-style length: one byte below 128, otherwise 0x80 ORed with the
	/// count of length bytes, followed by the length big-endian. For example, 300 gives 04 82 01
	/// 2C. The returned header size is 2 to 6.
	/// </summary>
	private static int WriteOctetStringHeader(byte[] buffer, int length)
	{
		int num = 0;
		buffer[num++] = 4;
		if (length < 128)
		{
			buffer[num++] = (byte)length;
		}
		else
		{
			int lengthBytes = 0;
			// Finds the highest non-zero byte of length, so lengthBytes ends as the minimal number
			// of bytes that holds it.
			for (int i = 0; i < 4; i++)
			{
				if (length >> 8 * i != 0)
				{
					lengthBytes = i + 1;
				}
			}
			buffer[num++] = (byte)(lengthBytes | 0x80);
			for (int shift = lengthBytes; shift > 0; shift--)
			{
				buffer[num++] = (byte)((int)(length >> 8 * shift - 8) & 0xFF);
			}
		}
		int result = num;
		return result;
	}

	private static void WriteLog(ILogSink logSink, int level, string message, string category)
	{
		// Writes only when a sink is present, its level from YqJ() is at least the message level,
		// and YqY() returns true.
		if (logSink != null && logSink.YqJ() >= level && logSink.YqY())
		{
			logSink.IZ(level, message, category);
		}
	}
}
