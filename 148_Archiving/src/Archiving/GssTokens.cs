/*
 * Handles the byte-level tokens of the exchange. DispatchToken looks at the first byte, and for
 * 0x60 tokens at bytes 15 and 16, to pick a handler; unsupported shapes yield an empty array
 * instead of an error. CreateApRepContext hands the AP-REP body to the ContextProperties helper
 * and builds a GssSecurityContext from the values it reports. UnwrapV5 rebuilds a 1284 token
 * around a checksum the helper computes, while UnwrapAp and UnwrapApAes128Sha256 check an incoming
 * token and build a reply that carries the user name. The private helpers chain DigestWrapper,
 * SymmetricCipher2 and CipherSettings calls to derive keys, signatures and checksums.
 */
using System;

namespace Archiving
{
	/// <summary>
	/// Utility class for gss. Contains methods to process the Kerberos
	/// tokens and to create the matching responses.
	/// </summary>
	internal sealed class GssTokens
	{
		/// <summary>
		/// Hands the gss token to the handler for its token type
		/// </summary>
		/// <param name="token">The gss token to process</param>
		/// <param name="userName">Data appended to a rebuilt AP token</param>
		/// <param name="key">The secret key</param>
		/// <param name="properties">The context properties</param>
		/// <param name="data">Data appended to a V5 token</param>
		/// <returns>the processed token, or an empty array if the token type is not supported</returns>
		public static byte[] DispatchToken(byte[] token, byte[] userName, byte[] key, ContextProperties properties, string data)
		{
			byte[] retVal;
			// An absent or empty token is an error, while a non-empty token of an unknown shape
			// only returns an empty array.
			if (token == null || token.Length < 1)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSSAPI: Incorrect GSS Mechanism token data length : 0"));
			}
			if (token[0] == 5)
			{
				retVal = UnwrapV5(token, properties, data);
			}
			else if (token[0] == 0x60) // APPLICATION constructed 0 32
			{
				// Bytes 15 and 16 pick the handler: 00 00 goes to UnwrapAp and 11 00 to
				// UnwrapApAes128Sha256; tokens of 16 bytes or fewer fall through to the empty
				// result.
				if (token.Length > 16 && token[15] == _SGT_SGT_CHECKSUM_4[0] && token[16] == _SGT_SGT_CHECKSUM_4[1])
				{
					retVal = UnwrapAp(token, userName, key);
				}
				else if (token.Length > 16 && token[15] == _SGT_SGT_CHECKSUM_2[0] && token[16] == _SGT_SGT_CHECKSUM_2[1])
				{
					retVal = UnwrapApAes128Sha256(token, userName, key);
				}
				else
				{
					retVal = new byte[0];
				}
			}
			else
			{
				retVal = new byte[0];
			}

			return retVal;
		}
		/// <summary>
		/// Parses the AP-REP token sent by the server and creates the gssAPI context.
		/// </summary>
		/// <param name="token">The AP-REP token</param>
		/// <param name="krb5Helper">The Kerberos5 helper</param>
		/// <param name="qop">The requested protection layers</param>
		/// <param name="sspiFlags">The debug level</param>
		/// <param name="eaq">The logger</param>
		/// <returns>an object representing the gssAPI context.</returns>
		public static GssSecurityContext CreateApRepContext(byte[] token, ContextProperties krb5Helper, string qop, int sspiFlags, ConnectionLogger eaq)
		{
			PacketReader derBuf = new PacketReader(token);
			int ignoreTag = derBuf.aB();
			int ignoreLength = derBuf.aB();
			// The fixed header is 15 bytes when the length byte is short form; in long form its
			// low four bits add the extra length bytes, so 0x81 gives 16.
			int tokLen = ignoreLength < 128 ? 15 : 15 + (ignoreLength & 15);
			if (tokLen > token.Length)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSSAPI: Incorrect GSS Mechanism token data length : " + token.Length));
			}
			// Everything after the header is the body, which can be empty when tokLen equals the
			// token length.
			byte[] retBytes = _first(token, tokLen, token.Length - tokLen);
			try
			{
				// The ParseAPRep request is issued before the three queries below, which read
				// their values from the same helper.
				krb5Helper.kN("ParseAPRep=" + StringUtil.Sl(retBytes));
			}
			catch (ClientException e)
			{
				throw ExceptionFactory.WrapException(e);
			}
			byte[] subKeyBytes = StringUtil.Su(krb5Helper.kN("Base64SubKey"));
			int eType = StringUtil.Nc(krb5Helper.kN("APEType"), 0);
			int sequenceNumber = StringUtil.Nc(krb5Helper.kN("ApReqSequenceNumber"), 0);
			GssSecurityContext retVal = new GssSecurityContext(eType, subKeyBytes, sequenceNumber, qop, sspiFlags, eaq);
			return retVal;
		}
		/// <summary>
		/// Unwrap a V5 Message
		/// </summary>
		/// <param name="token">The token to unwrap</param> 
		/// <param name="krb5Helper">The Kerberos5 helper</param>
		/// <param name="salt">Text appended to the message</param>
		/// <returns>an unwrapped token </returns>
		private static byte[] UnwrapV5(byte[] token, ContextProperties krb5Helper, string salt)
		{
			bool signing = false;
			try
			{
				// Sixteen bytes are needed for the fixed header read below.
				if (token.Length < 16)
				{
					throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSSAPI: Incorrect GSS Mechanism token data length : " + token.Length));
				}
				PacketReader derBuf = new PacketReader(token);
				int tag = derBuf.ax();
				// Only bit 1 of the byte after the tag is tested; when it is set the tag check
				// below is skipped.
				int signAlgType = derBuf.aB() & 2;
				 if (signAlgType == 2)
				 {
					 signing = true;
				 }
				 if ((tag != 1284) && !signing)
				 {
					 throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unsupported GSS Token Type : [" + tag + "]"));
				 }
				 derBuf.aB();
				 int extralen = derBuf.ax();
				 derBuf.ax();
				 // The message is whatever lies between the 16-byte header and extralen trailing
				 // bytes, for example a 60-byte token with extralen 12 gives 32 bytes starting at
				 // offset 16.
				 int msgLen = (token.Length - 16) - extralen;
				 if (extralen < 0 || msgLen < 0)
				 {
					 throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSSAPI: Incorrect GSS Mechanism token data length : " + token.Length));
				 }
				 TokenWriter unwrappedToken = new TokenWriter();
				 unwrappedToken.hB(token, 16, msgLen);
				 byte[] fullToken = new byte[0];
				 // A null or empty salt adds no bytes.
				 if (salt != null && salt.Length > 0)
				 {
					 fullToken = StringUtil.lR(salt, "utf-8");
				 }
				 unwrappedToken.vQ(fullToken);
				 // msgLen now covers message plus salt, for example 32 + 4 = 36, and is used later
				 // to copy just that part back out of messageToken.
				 msgLen += fullToken.Length;
				 unwrappedToken.vR(1284);
				 unwrappedToken.vm(0);
				 unwrappedToken.vm(255);
				 unwrappedToken.vl(0);
				 long _seqNum = Clock.j();
				 unwrappedToken.vS(_seqNum);
				 byte[] messageToken = unwrappedToken.FW();

				// The helper is asked for a checksum with the argument 24 over the whole interim
				// token, including its trailing header.
				string checksumText = krb5Helper.kN("GSSCalcChecksum=" + 24 + "," +
					StringUtil.lo(Base64Codec.L(messageToken, false), "utf-8"));
				byte[] checksumKey = Base64Codec.s(StringUtil.lR(checksumText, "utf-8"));

				// The final token puts the header first, with checksumKey.Length and 0 where the
				// interim one had zero, reuses the same _seqNum, copies only message plus salt,
				// and ends with checksumKey.
				unwrappedToken.Fi();
				unwrappedToken.vR(1284);
				unwrappedToken.vm(0);
				unwrappedToken.vm(255);
				unwrappedToken.vR(checksumKey.Length);
				unwrappedToken.vR(0);
				unwrappedToken.vS(_seqNum);
				unwrappedToken.hB(messageToken, 0, msgLen);
				unwrappedToken.vQ(checksumKey);
				byte[] retVal = unwrappedToken.FW();
				return retVal;
			 }
			 catch (System.IO.IOException e)
			 {
				 throw ExceptionFactory.WrapException(e);
			 }
		}
		/// <summary>
		/// Checks an AP token, verifies its checksum and builds the reply token
		/// that carries the specified user name.
		/// </summary>
		/// <param name="token">The token to unwrap</param>
		/// <param name="userName">The data appended to the reply</param>
		/// <param name="key">The secret key</param>
		/// <returns>the reply token</returns>
		private static byte[] UnwrapAp(byte[] token, byte[] userName, byte[] key)
		{
			// Only a single-byte length is accepted: the second byte must equal the token length
			// minus 2, and at least 37 bytes must be present.
			if (token.Length < 37 || token[1] != (token.Length - 2))
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSSAPI: Incorrect GSS Mechanism token data length : " + (token.Length - 2)));
			}
			if (token[0] != 0x60)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSSAPI: Incorrect token identifiers : " + token[0]));
			}
			if (token[13] != _GSS_MECH_KRB5[0] &&
				token[14] != _GSS_MECH_KRB5[1])
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSSAPI: Unsupported GSS token type : [" + token[13] + "][" + token[14] + "]"));
			}
			if (token[15] != _SGT_SGT_CHECKSUM_4[0] ||
				token[16] != _SGT_SGT_CHECKSUM_4[1])
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSSAPI: Unsupported checksum algorithm : [" + token[15] + "][" + token[16] + "]"));
			}
			bool bAccept = false;
			// Bytes 17 and 18 choose the path: 00 00 makes the payload go through the cipher
			// below, while ff ff or any other value takes the payload as it stands.
			if (token[17] == _SGT_ACCEPTOR[0] && token[18] == _SGT_ACCEPTOR[1])
			{
				bAccept = false;
			}
			else if (token[17] == _SGT_INITIATOR[0] && token[18] == _SGT_INITIATOR[1])
			{
				bAccept = true;
			}

			// The first transform uses key as salt, bytes 29 to 36 as IV and bytes 21 to 28 as
			// input; its first four bytes are kept and the last four zeroed.
			SymmetricCipher2 cipher = new SymmetricCipher2();
			cipher.SetModeIndex(0);
			cipher.SetPaddingIndex(2);
			cipher.SetSalt(key);
			byte[] iv = new byte[8];
			Array.Copy(token, 29, iv, 0, iv.Length);
			cipher.SetIv(iv);
			cipher.SetKey(token, 21, 8);
			cipher.Finish();
			byte[] sequenceNumber = cipher.GetDigest();
			sequenceNumber[4] = 0;
			sequenceNumber[5] = 0;
			sequenceNumber[6] = 0;
			sequenceNumber[7] = 0;

			byte[] decryptedText;
			int decryptedTextStart = 0, decryptedTextLen = token.Length - 37;
			if (bAccept)
			{
				//Decrypt the stuff
				byte[] cypherKey = new byte[key.Length];
				// The payload key is key with every byte XORed with 0xf0, used with an all-zero
				// IV.
				for (int i = 0; i < key.Length; i++)
				{
					cypherKey[i] = (byte)(key[i] ^ 0xf0);
				}
				int dBarOffset = 37;

				cipher.SetSalt(cypherKey);
				cipher.SetIv(_ZERO_IV);

				byte[] cryptInputBytes = new byte[token.Length - 37];
				Array.Copy(token, dBarOffset, cryptInputBytes, 0, cryptInputBytes.Length);
				cipher.SetKey(cryptInputBytes, 0, cryptInputBytes.Length);
				cipher.Finish();
				decryptedText = cipher.GetDigest();
			}
			else
			{
				decryptedText = token;
				decryptedTextStart = 37;
			}
			// The checksum input is 2 1, 00 00, bytes 17 and 18, ff ff, then the payload from
			// offset 37.
			TokenWriter unwrappedToken = new TokenWriter();
			unwrappedToken.vQ(_GSS_MECH_KRB5);
			unwrappedToken.vQ(_SGT_SGT_CHECKSUM_4);
			unwrappedToken.vQ(new byte[] { token[17], token[18] });
			unwrappedToken.vQ(_SGT_F_MUTUAL);
			unwrappedToken.hB(decryptedText, decryptedTextStart, decryptedTextLen);
			byte[] finalToken = unwrappedToken.FW();
			 // Calculate CheckSum and check value
			byte[] digest = _hash(finalToken, 0, finalToken.Length);
			cipher.SetSalt(key);
			cipher.SetIv(_ZERO_IV);
			cipher.SetKey(digest, 0, digest.Length);
			cipher.Reset();
			byte[] checksum = cipher.GetDigest();
			// The value at offset 29 of the token must equal the value at offset 8 of the
			// transformed digest, or the token is rejected.
			long calcChkSum = IPacketReader.r(token, 29);
			long actualChkSum = IPacketReader.r(checksum, 8);
			if (calcChkSum != actualChkSum)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSSAPI : CheckSum check error."));
			}
			TokenWriter authToken = new TokenWriter();
			authToken.vQ(_GSS_MECH_KRB5);
			authToken.vQ(_SGT_SGT_CHECKSUM_4);
			authToken.vQ(_SGT_ACCEPTOR);
			authToken.vQ(_SGT_F_MUTUAL);

			byte[] seqNum = ConnectionFactory3.eA(8);
			authToken.vQ(seqNum);
			authToken.vQ(_C567_C567);
			// length counts only the bytes after the eight marker bytes, so the padding below
			// fills them to a multiple of 8.
			int length = seqNum.Length + _C567_C567.Length;

			// Add client name
			if (userName != null && userName.Length > 0)
			{
				authToken.vQ(userName);
				length += userName.Length;
			}
			// Quick PKCS5 pad
			authToken.vQ(_PAD[8 - (length % 8)]);
			byte[] tempBuf = authToken.FW();
			digest = _hash(tempBuf, 0, tempBuf.Length);
			cipher.SetKey(digest, 0, digest.Length);
			cipher.Reset();
			// Only bytes 8 to 15 of the transformed digest are kept, so that output must be at
			// least 16 bytes long.
			byte[] temp = GssTokens._first(cipher.GetDigest(), 8, 8);
			cipher.SetKey(sequenceNumber, 0, sequenceNumber.Length);
			cipher.Reset();
			TokenWriter replyToken = new TokenWriter();
			replyToken.vm(0x60);
			// Written as one value, so the reply only has the right length while 27 plus
			// tempBuf.Length stays below 256; 27 is the 11 OID bytes plus 8 bytes each for temp
			// and the transformed sequence number, since tempBuf already counts the 8 marker bytes
			// written again here, assuming the transformed sequence number is 8 bytes.
			replyToken.vm(27 + tempBuf.Length);
			replyToken.vQ(_MECH_OID);
			replyToken.vQ(_GSS_MECH_KRB5);
			replyToken.vQ(_SGT_SGT_CHECKSUM_4);
			replyToken.vQ(_SGT_ACCEPTOR);
			replyToken.vQ(_SGT_F_MUTUAL);
			replyToken.vQ(cipher.GetDigest());
			replyToken.vQ(temp);
			replyToken.vQ(seqNum);
			replyToken.vQ(_C567_C567);
			if (userName != null && userName.Length > 0)
			{
				replyToken.vQ(userName);
			}
			// Quick PKCS5 pad
			replyToken.vQ(_PAD[8 - (length % 8)]);

			byte[] retVal = replyToken.FW();
			return retVal;
		}
		private static byte[] UnwrapApAes128Sha256(byte[] token, byte[] userName, byte[] key)
		{
			// 45 bytes hold the fixed fields read below: 1 + 1 + 11 + four 2-byte sections + three
			// 8-byte fields.
			if (token.Length < 45)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSSAPI: Incorrect GSS Mechanism token data length : " + token.Length));
			}
			IPacketReader buffer = new PacketReader(token);
			byte[] tag = buffer.vE(1); // APPLICATION 0 - Constructed
			byte[] length = buffer.vE(1);
			byte[] oIDLen = buffer.vE(11);
			byte[] section1_1 = buffer.vE(2);
			byte[] section1_2 = buffer.vE(2);
			byte[] section1_3 = buffer.vE(2);
			byte[] section1_4 = buffer.vE(2);
			byte[] wrapToken_checksum = buffer.vE(8);
			byte[] wrapToken_seqNum = buffer.vE(8);
			byte[] section1_seqNum = buffer.vE(8);
			int start = 45;
			// All bytes after offset 45 are taken as the signed data, which may be empty.
			byte[] encAuthorization = buffer.vE(token.Length - start);
			// Signs section1_seqNum as prefix plus the data with key, and checks it against
			// wrapToken_seqNum and wrapToken_checksum; any mismatch throws before a reply is
			// built.
			_verifyIntegrity(section1_seqNum, encAuthorization, 0, encAuthorization.Length, null, wrapToken_checksum, wrapToken_seqNum, key);

			byte[] sequenceNumber = GssTokens._sequenceNumber(wrapToken_seqNum, wrapToken_checksum, key);
			sequenceNumber[4] = 0;
			sequenceNumber[5] = 0;
			sequenceNumber[6] = 0;
			sequenceNumber[7] = 0;

			byte[] confounder = BigEndianWriter.t(Clock.j(), 8);
			byte[] msgToEncrypt = GssTokens._C567_C567;
			int msgToEncryptLen = _C567_C567.Length;
			// The signed message is 01 00 00 00, followed by the user name when one is given.
			if (userName != null && userName.Length > 0)
			{
				msgToEncrypt = new byte[msgToEncryptLen + userName.Length];
				Array.Copy(_C567_C567, 0, msgToEncrypt, 0, msgToEncryptLen);
				Array.Copy(userName, 0, msgToEncrypt, msgToEncryptLen, userName.Length);
			}
			// Unlike UnwrapAp, the padding here is always the single byte 1.
			byte[] encAuthorization1 = GssTokens._sign(confounder, msgToEncrypt, 0,
				msgToEncrypt.Length, _PAD[1], key);
			byte[] checksum = GssTokens._sequenceChecksum(encAuthorization1, sequenceNumber, key);

			// 43 is the 11 OID bytes, 8 marker bytes and 8 bytes each for checksum, signature and
			// confounder, which assumes checksum is 8 bytes; then 4 bytes of 01 00 00 00 and 1 pad
			// byte. The value is written as one field, so it must stay below 256.
			int encTicketLen = 43 + _C567_C567.Length + 1;
			if (userName != null && userName.Length > 0)
			{
				encTicketLen += userName.Length;
			}
			BufferWriter encAuth = new TokenWriter();
			encAuth.vQ(tag);
			encAuth.vm(encTicketLen);
			encAuth.vQ(_MECH_OID);
			encAuth.vQ(_GSS_MECH_KRB5);
			encAuth.vQ(_SGT_SGT_CHECKSUM_2);
			encAuth.vQ(_SGT_ACCEPTOR);
			encAuth.vQ(_SGT_F_MUTUAL);
			encAuth.vQ(checksum);
			encAuth.vQ(encAuthorization1);
			encAuth.vQ(confounder);
			encAuth.vQ(_C567_C567);
			if (userName != null && userName.Length > 0)
			{
				encAuth.vQ(userName);
			}
			encAuth.vQ(_PAD[1]);
			return encAuth.FW();
		}
		/// <summary>
		/// Copies len bytes of the input starting at start.
		/// </summary>
		private static byte[] _first(byte[] plainText, int start, int len)
		{
			byte[] checksum = new byte[len];
			// Array.Copy throws if start plus len goes past the end of plainText.
			Array.Copy(plainText, start, checksum, 0, len);
			return checksum;
		}
		/// <summary>
		/// Verifies that the cryptographic seal of a buffer is correct.
		/// </summary>
		/// <exception cref="Exception">throws if the checksum or the sequence number doesnt match</exception>
		private static void _verifyIntegrity(byte[] cipherText, byte[] applicationData,
			int start, int length, byte[] key, byte[] checksum, byte[] sequenceNumber,
			byte[] password)
		{
			// The first eight bytes of the new signature must equal the first eight of
			// sequenceNumber.
			byte[] encWithChecksum = GssTokens._sign(cipherText, applicationData, start, length, key, password);
			long calcChecksum = IPacketReader.r(encWithChecksum, 0);
			long actualChecksum = IPacketReader.r(sequenceNumber, 0);
			if (calcChecksum != actualChecksum)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSSAPI : CheckSum check error."));
			}
			// quick check to see if sequence number has been modified
			byte[] seqNum = GssTokens._sequenceNumber(sequenceNumber, checksum, password);
			// The transformed value must end in four ff bytes, or the token is rejected.
			if (((seqNum[4] != (byte)0xff) || (seqNum[5] != (byte)0xff) ||
				 (seqNum[6] != (byte)0xff) || (seqNum[7] != (byte)0xff)))
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("GSSAPI : Sequence number check error."));
			}
		}
		/// <summary>
		/// Calculates the eight byte signature of the data, preceded by the
		/// signing header and the optional prefix.
		/// </summary>
		private static byte[] _sign(byte[] prefix, byte[] data, int start, int length,
			byte[] suffix, byte[] key)
		{
			// The 8-byte _SIGN_HEADER always comes first, so _signRange always gets a non-null
			// prefix from here.
			byte[] header = _SIGN_HEADER;
			if (prefix != null)
			{
				header = new byte[_SIGN_HEADER.Length + prefix.Length];
				Array.Copy(_SIGN_HEADER, 0, header, 0, _SIGN_HEADER.Length);
				Array.Copy(prefix, 0, header, _SIGN_HEADER.Length, prefix.Length);
			}
			byte[] retVal = _signRange(header, suffix, data, start, length, key);
			return retVal;
		}
		/// <summary>
		/// Joins prefix, the data range and suffix and returns the first eight bytes
		/// of their signature checksum.
		/// </summary>
		private static byte[] _signRange(byte[] prefix, byte[] suffix, byte[] data,
			int start, int length, byte[] key)
		{
			byte[] input;
			// Only with both ends null is the whole data array signed and start and length
			// ignored.
			if (prefix == null && suffix == null)
			{
				input = data;
			}
			else
			{
				int prefixLen = prefix != null ? prefix.Length : 0;
				int suffixLen = suffix != null ? suffix.Length : 0;
				input = new byte[prefixLen + length + suffixLen];
				int pos = 0;
				if (prefix != null)
				{
					Array.Copy(prefix, 0, input, 0, prefix.Length);
					pos = prefix.Length;
				}
				Array.Copy(data, start, input, pos, length);
				pos += length;
				if (suffix != null)
				{
					Array.Copy(suffix, 0, input, pos, suffix.Length);
				}
			}
			// An empty _Checksum result makes this copy throw, so a short digest fails here
			// instead of giving a short signature.
			byte[] signature = _Checksum(input, key);
			byte[] retVal = new byte[8];
			Array.Copy(signature, 0, retVal, 0, retVal.Length);
			return retVal;
		}
		/// <summary>
		/// Calculates the signature checksum of the data, keyed with a key derived
		/// from "signaturekey" and the specified key.
		/// </summary>
		/// <param name="cipherText">the data to sign</param>
		/// <param name="password">used to derive the signature key</param>
		/// <returns>a 16 byte checksum, or an empty array if the digest is shorter</returns>
		private static byte[] _Checksum(byte[] cipherText, byte[] password)
		{
			byte[] sigKey = null;
			byte[] sigKeyValue = StringUtil.lR("signaturekey", "utf-8");
			// The derivation input is "signaturekey" as 12 UTF-8 bytes plus one trailing zero
			// byte, 13 in all.
			byte[] hmacValue = new byte[sigKeyValue.Length + 1];
			Array.Copy(sigKeyValue, 0, hmacValue, 0, sigKeyValue.Length);
			sigKey = _hmac(password, hmacValue);
			// _encodeInt(23) gives 0D 00 00 00, which is put in front of the data before the
			// digest.
			byte[] codedBytes = GssTokens._encodeInt(23);
			byte[] cc = GssTokens._byteArrayCatenation(codedBytes, cipherText);

			byte[] chk = _hmac(sigKey, cc);
			byte[] ret;
			// The checksum is cut to exactly 16 bytes; a shorter one is turned into an empty
			// array.
			if (chk.Length == 16)
			{
				ret = chk;
			}
			else if (chk.Length > 16)
			{
				byte[] temp = new byte[16];
				Array.Copy(chk, 0, temp, 0, temp.Length);
				ret = temp;
			}
			else
			{
				ret = new byte[0];
			}
			return ret;
		}
		/// <summary>
		/// Derives a key from the password and the first eight bytes of seqNumber
		/// and transforms encText with it.
		/// </summary>
		private static byte[] _sequenceNumber(byte[] seqNumber, byte[] encText,
			byte[] password)
		{
			byte[] sqn;
			// Only the first eight bytes are used; a shorter input makes Array.Copy throw.
			if (seqNumber.Length == 8)
			{
				sqn = seqNumber;
			}
			else
			{
				sqn = new byte[8];
				Array.Copy(seqNumber, 0, sqn, 0, 8);
			}
			// The key is derived in two steps: password keyed over four zero bytes, then that
			// result over the eight sequence bytes.
			byte[] bytes = new byte[4];
			byte[] key = _hmac(password, bytes);
			key = _hmac(key, sqn);
			// Differs from _sequenceChecksum only in the final CipherSettings step, which here
			// calls StartCipher.
			byte[] ret = _hmacMD5(key, encText);
			return ret;
		}
		/// <summary>
		/// Derives a key from the password and the first eight bytes of shape
		/// and calculates the checksum of plainText with it.
		/// </summary>
		private static byte[] _sequenceChecksum(byte[] shape, byte[] plainText,
			byte[] password)
		{
			byte[] sqn;
			if (shape.Length == 8)
			{
				sqn = shape;
			}
			else
			{
				sqn = new byte[8];
				Array.Copy(shape, 0, sqn, 0, 8);
			}
			byte[] bytes = new byte[4];
			byte[] key = _hmac(password, bytes);
			key = _hmac(key, sqn);
			// Same key derivation as _sequenceNumber; the final step calls FinishCipher instead.
			byte[] ret = _hmac2(key, plainText);
			return ret;
		}
		/// <summary>
		/// Calculates the keyed digest of the text.
		/// </summary>
		private static byte[] _hmac(byte[] key, byte[] plainText)
		{
			DigestWrapper hmac = new DigestWrapper();
			hmac.SetAlgorithm(10);
			// The key goes in through AddBytes before the data range.
			hmac.AddBytes(key);
			hmac.PutBytesRange(plainText, 0, plainText.Length);
			hmac.SetFlag(false);
			hmac.Finish();
			byte[] digest = hmac.GetDigest();
			return digest;
		}
		/// <summary>
		/// Calculates the digest of a range of bytes.
		/// </summary>
		private static byte[] _hash(byte[] data, int start, int length)
		{
			DigestWrapper hash = new DigestWrapper();
			hash.SetAlgorithm(7);
			hash.PutBytesRange(data, start, length);
			hash.SetFlag(false);
			hash.Finish();
			byte[] digest = hash.GetDigest();
			return digest;
		}
		/// <summary>
		/// Concatenates the specified bytes and returns the digest of the result,
		/// truncated to the hash size.
		/// </summary>
		private static byte[] _byteArrayCatenation(byte[] a, byte[] b)
		{
			byte[] catenation = new byte[0];
			// A null b makes the digest run over an empty input, and a is ignored.
			if (b != null)
			{
				catenation = new byte[a.Length + b.Length];
				Array.Copy(a, 0, catenation, 0, a.Length);
				Array.Copy(b, 0, catenation, a.Length, b.Length);
			}
			DigestWrapper hash = new DigestWrapper();
			hash.SetAlgorithm(7);
			hash.SetFlag(false);
			hash.PutBytes(catenation);
			hash.Finish();
			byte[] digest = hash.GetDigest();
			int keySize = StringUtil.Nc(hash.HashText("HashSize"), 0);
			// When HashSize reports fewer bytes than the digest has, only that many leading bytes
			// are kept.
			byte[] keyByte = GssTokens._first(digest, 0, digest.Length <= keySize ? digest.Length : keySize);
			return keyByte;
		}
		/// <summary>
		/// Transforms the text with the key and returns the tag, finishing the cipher.
		/// </summary>
		private static byte[] _hmac2(byte[] keyValue, byte[] plainText)
		{
			CipherSettings _digestSha1 = new CipherSettings();
			_digestSha1.SetCipherData(keyValue);
			_digestSha1.SetCipherIV(new byte[0]);
			_digestSha1.SetCipherKey(plainText);
			_digestSha1.FinishCipher();
			byte[] ret = _digestSha1.GetCipherTag();
			return ret;
		}
		/// <summary>
		/// Transforms the text with the key and returns the tag, starting the cipher.
		/// </summary>
		private static byte[] _hmacMD5(byte[] keyValue, byte[] plainText)
		{
			CipherSettings _digestSha1 = new CipherSettings();
			_digestSha1.SetCipherData(keyValue);
			_digestSha1.SetCipherIV(new byte[0]);
			_digestSha1.SetCipherKey(plainText);
			_digestSha1.StartCipher();
			byte[] ret = _digestSha1.GetCipherTag();
			return ret;
		}
		/// <summary>
		/// Returns the little-endian byte representation of the decoded integer.
		/// </summary>
		/// <param name="xInt">to be converted</param>
		/// <returns>as byte[]</returns>
		private static byte[] _encodeInt(int xInt)
		{
			// Little-endian: 23 decodes to 13, giving 0D 00 00 00.
			int num = _decode(xInt);
			byte[] retVal = new byte[] { 0, 0, 0, 0 };
			retVal[0] = (byte)(num & 0xff);
			retVal[1] = (byte)((num >> 8) & 0xff);
			retVal[2] = (byte)((num >> 16) & 0xff);
			retVal[3] = (byte)((num >> 24) & 0xff);
			return retVal;
		}
		/// <summary>
		/// decode an int
		/// </summary>
		/// <param name="xInt">to be decoded</param>
		/// <returns>as a decoded int</returns>
		private static int _decode(int xInt)
		{
			int retVal;
			switch (xInt)
			{
				// 3 and 9 both map to 8 and 23 maps to 13; every other value passes through
				// unchanged.
				case 3:
				case 9:
					{
						retVal = 8;
						break;
					}
				case 23:
					{
						retVal = 13;
						break;
					}
				default:
					{
						retVal = xInt;
						break;
					}
			}
			return retVal;
		}

		private static readonly byte[] _ZERO_IV = new byte[8];
		/// <summary>
		/// Tag 06 and length 09 followed by the same nine bytes as GssTokenHeader.MechOid.
		/// </summary>
		private static readonly byte[] _MECH_OID = {
							 0x06, 0x09, 0x2a, unchecked((byte) 0x86), 0x48,
							 unchecked((byte) 0x86), unchecked((byte) 0xf7), 0x12, 0x01,
							 0x02, 0x02};
		/// <summary>
		/// Tables used for quick pad
		/// </summary>
		private static readonly byte[][] _PAD =
						 {
							  null, new byte[] {1}, new byte[] {2, 2}, new byte[] {3, 3, 3},
							  new byte[] {4, 4, 4, 4}, new byte[] {5, 5, 5, 5, 5},
							  new byte[] {6, 6, 6, 6, 6, 6}, new byte[] {7, 7, 7, 7, 7, 7, 7},
							  new byte[] {8, 8, 8, 8, 8, 8, 8, 8}
						  };
		/// <summary>
		/// GSS Token Mechanism Type KRB5.
		/// </summary>
		private static readonly byte[] _GSS_MECH_KRB5 = { 2, 1 };
		private static readonly byte[] _SGT_INITIATOR = { 0x00, 0x00 };	  // 00 00
		private static readonly byte[] _SGT_ACCEPTOR = { (byte)0xff, (byte)0xff };	  // ff ff
		private static readonly byte[] _SGT_SGT_CHECKSUM_2 = { 17, 0x00 }; // 11 00
		private static readonly byte[] _SGT_SGT_CHECKSUM_4 = { 0x00, 0x00 };  // 00 00
		private static readonly byte[] _SGT_F_MUTUAL = { (byte)0xFF, (byte)0xFF };	  // ff ff
		/// <summary>
		/// The bytes of _GSS_MECH_KRB5 and _SGT_SGT_CHECKSUM_2 followed by four ff bytes.
		/// </summary>
		private static readonly byte[] _SIGN_HEADER = { 2, 1, 17, 0, (byte)0xff, (byte)0xff, (byte)0xff, (byte)0xff };
		private static readonly byte[] _C567_C567 = { 0x01, 0x00, 0x00, 0x00 };
	}
}
