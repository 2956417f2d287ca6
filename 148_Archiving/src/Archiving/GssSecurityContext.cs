/*
 * Turns a server's AP-REP result (encryption type, sub key, sequence number) plus the client's
 * requested SASL protection layers into a context that wraps and unwraps later messages.
 * EvaluateChallenge must run first: it unwraps the server's offer, picks a common layer and
 * records the choice in the shared _ST_WrapUnwrapParameters, which WrapMessage and UnwrapMessage
 * then reuse for every message. _wrap and _unwrap choose between the WrapToken and SealedToken
 * formats from the encryption type alone. The static helpers parse the qop string into layer bytes
 * in the client's order of preference.
 */
using System;

namespace Archiving
{
	/// <summary>
	/// Security context created from the server's AP-REP. Wraps and unwraps
	/// the messages exchanged after authentication.
	/// </summary>
	internal class GssSecurityContext
	{
		/// <summary>
		/// Decides in _wrap and _unwrap which token format is used, so it must not change after
		/// construction.
		/// </summary>
		private int _ST_EncryptionType;
		/// <summary>
		/// The session sub key.
		/// </summary>
		private byte[] _ST_KeyValue = null;
		private int _ST_SequenceNumber;
		private byte[] _ST_SecurityLayers = null;
		private int _ST_DebugLevel;
		private ConnectionLogger _ST_KrbPro;
		/// <summary>
		/// Shared by WrapMessage and UnwrapMessage; its flags stay false until EvaluateChallenge
		/// picks layer 4 or 2.
		/// </summary>
		private GssContextFlags _ST_WrapUnwrapParameters;
		private KerberosCipher _Feh = null;
		private bool _clientIntegrity = true;
		private bool _clientConfidentiality = true;
		/// <summary>
		/// Constructor to be called when server sends the ApRep
		/// message after the client has sent the ApReq message.
		/// </summary>
		/// <param name="eType">encryption type</param>
		/// <param name="value">session sub key</param>
		/// <param name="SeqNum">sequence number</param>
		/// <param name="qop">requested protection layers</param>
		/// <param name="sspiFlags">debug level</param>
		/// <param name="eaq">logger</param>
		public GssSecurityContext(int eType, byte[] value, int SeqNum, string qop, int sspiFlags, ConnectionLogger eaq)
		{
			_ST_EncryptionType = eType;
			_ST_KeyValue = _ST_KeyValue = value;
			_ST_KrbPro = eaq;
			_ST_DebugLevel = sspiFlags;
			_ST_SequenceNumber = SeqNum;
			// Layers come back in the order the client listed them, padded with zeros, for example
			// "auth-int auth" gives 2, 1, 0.
			_ST_SecurityLayers = ParseQop(qop);
			_ST_WrapUnwrapParameters = new GssContextFlags(false);		
			_Feh = new KerberosCipher(eType, value);
			// At debug level 3 or higher the parameters are logged, with the sub key masked.
			if (_ST_DebugLevel >= 3)
			{
				HtmlWriter _outf = new HtmlWriter();
				_outf.pF("EType: ").pF(eType).
					pF(", SubKey: ").pF("[hidden]").pF("QOP: ").
					pF(qop).pF("Seq: ").pF(_ST_SequenceNumber);
				printOut(_outf.ToString(),3);		
			}
		}
		/// <summary>
		/// Returns encryption type
		/// </summary>
		/// <returns>type of encryption</returns>
		public int GetEncryptionType()
		{
			int et = this._ST_EncryptionType;
			return et;
		}
		/// <summary>
		/// Returns the session key
		/// </summary>
		/// <returns>session key as byte array</returns>
		public byte[] GetSubKey()
		{
			byte[] kv = this._ST_KeyValue;
			return kv;
		}
		/// <summary>
		/// Returns the next sequence number
		/// </summary>
		/// <returns>int containing sequenze number</returns>
		public int NextSequenceNumber()
		{
			// Increments before returning, so the first call returns the constructor's SeqNum plus
			// one.
			int nextSeqNum = this._ST_SequenceNumber = this._ST_SequenceNumber + 1;
			return nextSeqNum;
		}
		/// <summary>
		/// Evaluates the token sent by the server.
		/// 
		/// The server returs its supported protection layers which are 
		/// compared to the clients wanted protection layers.
		/// The chosen layer is then sent back in a wrapped token.
		/// </summary>
		/// <param name="token">The token to be unwrapped</param>
		public byte[] EvaluateChallenge(byte[] token, int tokenIndex, int tokenLen)
		{
			HtmlWriter _outf = new HtmlWriter();
			if (_ST_DebugLevel >= 3)
			{
				_outf.pF("Evaluate Challenge, Input: ").pF(StringUtil.SW(token)).
					pF(", length: ").pF(tokenLen);
				printOut(_outf.ToString(),3);
			}
			// The challenge is unwrapped and the reply wrapped with throwaway flags, so the shared
			// flags are only changed by the layer selection below.
			GssContextFlags wrapTknParameters = new GssContextFlags(false);
			byte[] unwrappedToken = _unwrap(token, tokenIndex, tokenLen, wrapTknParameters);
			// The first unwrapped byte is the server's bitmask of offered layers; an empty
			// unwrapped result makes this index throw.
			byte qopDone = _generateQOPDone(unwrappedToken[0], _ST_SecurityLayers);
			if (qopDone == 0)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("No common protection layer between client and server"));
			}
			// Layer 4 turns on both the checksum flag and confidentiality for later messages,
			// layer 2 only confidentiality, and layer 1 neither.
			if ((qopDone & 4) != 0)
			{
				_ST_WrapUnwrapParameters.SetUsesChecksum(true);
				_ST_WrapUnwrapParameters.SetConfidential(true);
			}
			else if ((qopDone & 2) != 0)
			{
				_ST_WrapUnwrapParameters.SetConfidential(true);
			}
			if (_ST_DebugLevel >= 3)
			{
				_outf.pv(0);
				_outf.pF("Unwrap token: ").pF(StringUtil.SW(unwrappedToken))
					.pF(", QOP: ").pF(qopDone);
				printOut(_outf.ToString(),3);
			}
			// The reply is four bytes: the chosen layer, then 0x00010000 written big-endian into
			// bytes 1 to 3, giving for layer 2 the bytes 02 01 00 00.
			byte[] tokenToWrap = new byte[4];
			tokenToWrap[0] = qopDone;
			_setInt(0x00010000, tokenToWrap, 1, 3);
			byte[] serverToken = _wrap(tokenToWrap, 0, tokenToWrap.Length, wrapTknParameters);
			if (_ST_DebugLevel >= 3)
			{
				_outf.pv(0);
				_outf.pF("Wrap token: ").pF(StringUtil.SW(serverToken));
				printOut(_outf.ToString(),3);
			}
			byte[] retVal = serverToken;
			return retVal;
		}
		/// <summary>
		/// Wrap the bytes provided as an argument using the negotiated qop
		/// </summary>
		/// <param name="outgoing">OutgoingMessage</param>
		/// <returns>the bytes of the wrapped token</returns>
		public byte[] WrapMessage(byte[] outgoing, int outgoingIndex, int outgoingLen)
		{
			byte[] retVal = _wrap(outgoing, outgoingIndex, outgoingLen, _ST_WrapUnwrapParameters);
			return retVal;
		}
		/// <summary>
		/// Unwrap the bytes of an incoming communication
		/// </summary>
		/// <param name="incoming">IncomingMessage</param>
		/// <returns>the bytes of the message</returns>
		public byte[] UnwrapMessage(byte[] incoming, int incomingIndex, int incomingLen)
		{
			byte[] retVal = _unwrap(incoming, incomingIndex, incomingLen, _ST_WrapUnwrapParameters);
			return retVal;
		}
		/// <summary>
		/// Are client messages wrapped/unwrapped with integrity protection
		/// </summary>
		/// <returns>true if wrapped with integrity</returns>
		public bool IsOpen()
		{
			bool gqi = this._clientIntegrity;
			return gqi;
		}
		/// <summary>
		/// Returns the cipher of this context
		/// </summary>
		/// <returns>the cipher object</returns>
		public KerberosCipher GetCipherState()
		{
			KerberosCipher rc4 = this._Feh;
			return rc4;
		}
		/// <summary>
		/// Wraps the bytes with the token format that matches the encryption type.
		/// </summary>
		/// <param name="forWrapping">bytes to wrap</param>
		/// <param name="parameters">the wrap parameters</param>
		/// <returns>a byte array containing the wrapped packet</returns>
		private byte[] _wrap(byte[] forWrapping, int forWrappingIndex, int forWrappingLen, GssContextFlags parameters)
		{
			// Types in the _isCheckSum list use the 513 (0x0201) WrapToken format; every other
			// type uses the 1284 (0x0504) SealedToken format.
			if (!GssSecurityContext._isCheckSum(_ST_EncryptionType))
			{
				WrapToken wMsg = new WrapToken(513, forWrapping, forWrappingIndex, forWrappingLen, this, parameters);
				return wMsg.GetBytes();
			}
			else
			{
				SealedToken wMsg = new SealedToken(1284, forWrapping, forWrappingIndex, forWrappingLen, this, parameters);
				return wMsg.ToBytes();
			}
		}
		/// <summary>
		/// Unwraps the token with the token format that matches the encryption type.
		/// </summary>
		/// <param name="incomingToken">the bytes to unwrap</param>
		/// <returns>the unwrapped bytes</returns>
		private byte[] _unwrap(byte[] incomingToken, int incomingTokenIndex, int incomingTokenLen, GssContextFlags parameters)
		{
			byte[] token = null;
			// Mirrors the format choice in _wrap so both directions agree for one encryption type.
			if (!GssSecurityContext._isCheckSum(_ST_EncryptionType))
			{
				WrapToken rMsg = new WrapToken(incomingToken, this, parameters);
				token = rMsg.GetHeaderLength();
			}
			else
			{
				SealedToken rMsg = new SealedToken(incomingToken, this, _ST_WrapUnwrapParameters);
				token = rMsg.GetPlainText();
			}
			byte[] retVal = token;
			return retVal;
		}
		/// <summary>
		/// Detects whether the encryption type uses the new token format
		/// </summary>
		/// <param name="encType">encryption type</param>
		/// <returns>true if the type is none of the listed ones</returns>
		private static bool _isCheckSum(int encType)
		{
			// True for any type outside the six listed values, including unknown ones.
			bool retVal = encType != 1
					   && encType != 2
					   && encType != 3
					   && encType != 16
					   && encType != 23
					   && encType != 24;
			return retVal;
		}
		/// <summary>
		/// Translates the qop preferences provided as an argument into protection layers
		/// </summary>
		/// <param name="qop">String containing qop's</param>
		/// <returns>array of bytes represeting the found qops </returns>
		public static byte[] ParseQop(string qop)
		{
			byte[] retVal;
			// When the lS check on qop succeeds, the client offers only layer 1.
			if (StringUtil.lS(qop))
			{
				retVal = _preAuthenticationResponse;
			}
			else
			{
				retVal = _determineQop(qop, _saslQops, _qopValues, null, false);
			}
			return retVal;
		}
		/// <summary>
		/// Translate an integer token representation to a String representation
		/// </summary>
		/// <param name="token">token to be converted to its String representation</param>
		/// <returns>a String</returns>
		public static string DescribeTokenType(int token)
		{
			string retVal = null;
			switch (token)
			{
				// Token IDs are compared as 16-bit values, for example 256 is 0x0100 and 1028 is
				// 0x0404.
				case 256:
				case 512:
					{
						retVal = "Context Establishment Token";
						break;
					}
				case 257:
					{
						retVal = "MIC Token";
						break;
					}
				case 513:
					{
						retVal = "Wrap Token";
						break;
					}
				case 1028:
					{
						retVal = "MIC Token (new format)";
						break;
					}
				case 1284:
					{
						retVal = "Wrap Token (new format)";
						break;
					}
				// Any unrecognised ID falls back to the generic description instead of failing.
				default:
					{
						retVal = "Kerberos GSS-API Mechanism Token";
						break;
					}
			}
			return retVal;
		}
		/// <summary>
		/// Translates the tokens of the qop string into their values.
		/// </summary>
		/// <param name="qop">the qop string</param>
		/// <param name="names">the known qop names</param>
		/// <param name="values">the values of the known qop names</param>
		/// <param name="found">receives the matched tokens, may be null</param>
		/// <param name="ignoreUnknown">whether unknown tokens are skipped</param>
		/// <returns>the values found, padded with zeros</returns>
		private static byte[] _determineQop(string qop, string[] names, byte[] values, string[] found, bool ignoreUnknown)
		{
			Tokenizer tokens = new Tokenizer(qop, ", \t\n");
			// The result always has one slot per known name, so at most three tokens are taken and
			// any further ones are ignored without checking.
			byte[] retVal = new byte[names.Length];
			int count = 0;
			while (tokens.j() && count < retVal.Length)
			{
				string token = tokens.U();
				bool matched = false;
				for (int i = 0; !matched && i < names.Length; i++)
				{
					// Duplicates are kept, so "auth auth" gives 1, 1, 0.
					if (StringHelper.w(token, names[i]))
					{
						matched = true;
						retVal[count++] = values[i];
						if (found != null)
						{
							found[i] = token;
						}
					}
				}
				// With ignoreUnknown false, as ParseQop passes it, one unrecognised token rejects
				// the whole string.
				if (!matched && !ignoreUnknown)
				{
					throw ExceptionFactory.CreateDefaultError(new ErrorReport("Invalid token in saslQop: " + qop));
				}
			}
			// Unused slots end up 0, and _generateQOPDone can never match them because 0 AND any
			// mask is 0.
			for (int i = count; i < retVal.Length; i++)
			{
				retVal[i] = 0;
			}
			return retVal;
		}
		/// <summary>
		/// Returns the first of the client's qops that is also offered by the server.
		/// </summary>
		/// <param name="arrayOfByte">the qops offered by the server</param>
		/// <param name="initialQop">the qops of the client</param>
		/// <returns>a qop to be selected, or 0 if there is none</returns>
		private static byte _generateQOPDone(byte arrayOfByte, byte[] initialQop)
		{
			// Walks the client's list in order, so the client's preference wins: with client 2, 1,
			// 0 and server mask 0x07 the result is 2.
			for (int i = 0; i < initialQop.Length; i++)
			{
				if ((initialQop[i] & arrayOfByte) != 0)
				{
					return initialQop[i];
				}
			}
			return 0;
		}
		/// <summary>
		/// Writes the integer in big-endian order into count bytes of result.
		/// </summary>
		/// <param name="intVal">the value</param>
		/// <param name="result">array to be manipulated</param>
		/// <param name="offset">index</param>
		/// <param name="count">number of bytes</param>
		private static void _setInt(int intVal, byte[] result, int offset, int count)
		{
			// Only the low count bytes are written, highest first; higher bytes of intVal are
			// dropped, so 0x00010000 with count 3 at offset 1 writes 01 00 00.
			if (count > 4)
			{
				throw ExceptionFactory.CreateDefaultError(new ErrorReport("Cannot handle more than 4 bytes"));
			}
			int _n = count - 1;
			while (_n >= 0)
			{
				result[offset + _n] = (byte)(intVal & 0xff);
				intVal >>= 8;
				_n--;
			}
		}
		private void printOut(string msg, int level)
		{
			// Without a logger, messages are dropped without error.
			if (this._ST_KrbPro != null)
			{
				this._ST_KrbPro.dd(level, LogEntry.CoreGeneral, "[GSS Context] " + msg, new object[0]);
			} 
		}
		private static byte[] _preAuthenticationResponse = { 0x01 };
		private static string[] _saslQops = { "auth-conf", "auth-int", "auth" };
		private static byte[] _qopValues = { 4, 2, 1 };
	}
}
