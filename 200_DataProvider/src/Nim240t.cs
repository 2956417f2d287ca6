/*
 * Holds one asymmetric key of four possible kinds, with type-checked export of its public or
 * private parts and derivation of missing values. A connection adapter relays channel callbacks to
 * a ServerHost, always identifying itself by its connection name. A byte buffer keeps one cursor
 * for both writing and reading, and sends every multi-byte integer through a byte-order codec
 * chosen when the buffer is built. Plain value holders describe WebDAV properties, WebDAV locks
 * and file listing entries. Export, copy and compare go through keyType first, and the field that
 * matches that code is the only one consulted.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using System.Data.Common;
using System.Transactions;

namespace DataProvider
{
	/// <summary>
	/// Key material for one key. Only the parameter field that matches keyType is meaningful. The
	/// properties table holds named extras such as the key name and the public key PEM body.
	/// </summary>
	internal sealed class KeyStore  
	{
		/// <summary>
		/// 1 selects rsaParameters, 2 dsaParameters, 3 ecParameters and 4 edParameters. 0, set by
		/// Reset, means no key, and every type test and HasKeyData then return false.
		/// </summary>
		public int keyType = 0;
		public RSAParameters rsaParameters = new RSAParameters();
		public DSAParameters dsaParameters = new DSAParameters();
		public EccKeyBlob ecParameters = new EccKeyBlob();
		public EccKeyBlob edParameters = new EccKeyBlob();
		/// <summary>
		/// The same Hashtable instance lives for the whole object, because Reset clears it instead
		/// of replacing it.
		/// </summary>
		public Hashtable properties = new Hashtable();
		public KeyStore() {
			// Reset puts the structs back to default and clears properties, so a new store starts
			// with keyType 0.
			Reset();
		}

		/// <summary>
		/// Reports whether private material is present for the current type. Private exports call
		/// it first and fail when it returns false.
		/// </summary>
		public bool HasKeyData()
		{
			if (keyType == 1)
			{
				// RSA needs a modulus plus either D or the full CRT set P, Q, DP and DQ. InverseQ
				// is not required, because CompleteRsaParameters can derive it later.
				return rsaParameters.Modulus != null && rsaParameters.Modulus.Length > 0 && ((rsaParameters.D != null && rsaParameters.D.Length > 0) || (rsaParameters.P != null && rsaParameters.P.Length > 0 && rsaParameters.Q != null && rsaParameters.Q.Length > 0 && rsaParameters.DP != null && rsaParameters.DP.Length > 0 && rsaParameters.DQ != null && rsaParameters.DQ.Length > 0));
			}
			if (keyType == 2)
			{
				// For DSA, Y is not checked, because it can be derived from G, X and P.
				return dsaParameters.P != null && dsaParameters.P.Length > 0 && dsaParameters.Q != null && dsaParameters.Q.Length > 0 && dsaParameters.G != null && dsaParameters.G.Length > 0 && dsaParameters.X != null && dsaParameters.X.Length > 0;
			}
			if (keyType == 3)
			{
				return ecParameters.fkg != null && ecParameters.fkg.Length > 0;
			}
			if (keyType == 4)
			{
				return edParameters.fkk != null && edParameters.fkk.Length > 0;
			}
			// keyType 0 or any unknown code means no key data.
			return false;
		}

		public bool IsRsa()
		{
			return keyType == 1;
		}

		public bool IsDsa()
		{
			return keyType == 2;
		}

		public bool IsEcdsa()
		{
			return keyType == 3;
		}

		public bool IsEdDsa()
		{
			return keyType == 4;
		}

		/// <summary>
		/// Copies only Exponent and Modulus, so the result carries no private values. The byte
		/// arrays are shared by reference, not cloned.
		/// </summary>
		public RSAParameters ExportRsaPublic()
		{
			if (keyType != 1)
			{
				throw new ArchiveException(288, "Cannot export RSA parameters from a non-RSA key store.");
			}
			return new RSAParameters
			{
				Exponent = rsaParameters.Exponent,
				Modulus = rsaParameters.Modulus
			};
		}

		/// <summary>
		/// Needs keyType 1 and private data as HasKeyData defines it. The stored rsaParameters is
		/// never changed; only the returned copy is completed.
		/// </summary>
		public RSAParameters ExportRsaPrivate()
		{
			if (keyType != 1)
			{
				throw new ArchiveException(288, "Cannot export RSA parameters from a non-RSA key store.");
			}
			if (!HasKeyData())
			{
				throw new ArchiveException(288, "Cannot export RSA private parameters.");
			}
			RSAParameters rSAParameters = rsaParameters;
			RSAParameters result = default(RSAParameters);
			result.Exponent = rsaParameters.Exponent;
			result.Modulus = rsaParameters.Modulus;
			result.P = rsaParameters.P;
			result.Q = rsaParameters.Q;
			result.DP = rsaParameters.DP;
			result.DQ = rsaParameters.DQ;
			result.InverseQ = rsaParameters.InverseQ;
			result.D = rsaParameters.D;
			// Fills in missing DP, DQ or InverseQ on the copy when D, Exponent, P and Q are all
			// present. Otherwise the copy is returned as it was built.
			rSAParameters = CompleteRsaParameters(result);
			return rSAParameters;
		}

		/// <summary>
		/// Returns P, Q, G and Y. If Y is missing, it is derived from X. If X is missing too, the
		/// method throws code 280.
		/// </summary>
		public DSAParameters ExportDsaPublic()
		{
			if (keyType != 2)
			{
				throw new ArchiveException(288, "Cannot export DSA parameters from a non-DSA key store.");
			}
			DSAParameters result = default(DSAParameters);
			result.P = dsaParameters.P;
			result.Q = dsaParameters.Q;
			result.G = dsaParameters.G;
			if (dsaParameters.Y == null)
			{
				if (dsaParameters.X == null)
				{
					throw new ArchiveException(280, "DSA key data contained no public or private values.");
				}
				// The completed parameters are written back into the store, so this public export
				// can change the stored key by adding Y.
				dsaParameters = CompleteDsaParameters(dsaParameters);
			}
			result.Y = dsaParameters.Y;
			return result;
		}

		/// <summary>
		/// Returns P, Q, G, Y and X after completion. J, Seed and Counter are left out of the
		/// result, though KeyEquals compares them.
		/// </summary>
		public DSAParameters ExportDsaPrivate()
		{
			if (keyType != 2)
			{
				throw new ArchiveException(288, "Cannot export DSA parameters from a non-DSA key store.");
			}
			if (!HasKeyData())
			{
				throw new ArchiveException(288, "Cannot export DSA private parameters.");
			}
			DSAParameters result = default(DSAParameters);
			// Y is derived and stored back if it was absent. Doing this before the copy means the
			// result always has Y.
			dsaParameters = CompleteDsaParameters(dsaParameters);
			result.P = dsaParameters.P;
			result.Q = dsaParameters.Q;
			result.G = dsaParameters.G;
			result.Y = dsaParameters.Y;
			result.X = dsaParameters.X;
			return result;
		}

		/// <summary>
		/// Copies fkl, fki, b and fkh but not fkg, the field HasKeyData uses to detect private data
		/// for this type.
		/// </summary>
		public EccKeyBlob ExportEcdsaPublic()
		{
			if (keyType != 3)
			{
				throw new ArchiveException(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");
			}
			return new EccKeyBlob
			{
				fkl = ecParameters.fkl,
				fki = ecParameters.fki,
				b = ecParameters.b,
				fkh = ecParameters.fkh
			};
		}

		/// <summary>
		/// Adds fkg to the public field set once HasKeyData confirms fkg is non-empty.
		/// </summary>
		public EccKeyBlob ExportEcdsaPrivate()
		{
			if (keyType != 3)
			{
				throw new ArchiveException(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");
			}
			if (!HasKeyData())
			{
				throw new ArchiveException(288, "Cannot export ECDSA private parameters.");
			}
			return new EccKeyBlob
			{
				fkl = ecParameters.fkl,
				fki = ecParameters.fki,
				b = ecParameters.b,
				fkh = ecParameters.fkh,
				fkg = ecParameters.fkg
			};
		}

		public EccKeyBlob ExportEdDsaPublic()
		{
			if (keyType != 4)
			{
				throw new ArchiveException(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");
			}
			// Unlike the ECDSA public export, this path requires edParameters.v() to return true
			// before anything is copied.
			if (!edParameters.v())
			{
				throw new ArchiveException(288, "Cannot export EdDSA public parameters.");
			}
			return new EccKeyBlob
			{
				fkl = edParameters.fkl,
				fki = edParameters.fki,
				fkj = edParameters.fkj
			};
		}

		/// <summary>
		/// Returns fkl, fki and fkj plus fkk. It is guarded by edParameters.F() rather than by
		/// HasKeyData.
		/// </summary>
		public EccKeyBlob ExportEdDsaPrivate()
		{
			if (keyType != 4)
			{
				throw new ArchiveException(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");
			}
			if (!edParameters.F())
			{
				throw new ArchiveException(288, "Cannot export EdDSA private parameters.");
			}
			return new EccKeyBlob
			{
				fkl = edParameters.fkl,
				fki = edParameters.fki,
				fkj = edParameters.fkj,
				fkk = edParameters.fkk
			};
		}

		/// <summary>
		/// RSA and DSA sizes come from the byte length of Modulus or P, which must be set. The
		/// elliptic-curve kinds ask their blob's C(). An empty store reports 0.
		/// </summary>
		public int GetKeySize()
		{
			int result;
			if (IsRsa())
			{
				// The byte length is rounded to the nearest multiple of 8, with remainders of 4 or
				// more rounding up, and then turned into bits. For example, 256 or 257 bytes give
				// 260/8 or 261/8, which is 32, and 32*8*8 is 2048. 251 bytes give 255/8, which is
				// 31, and that yields 1984.
				result = (rsaParameters.Modulus.Length + 4) / 8 * 8 * 8;
			}
			else if (IsDsa())
			{
				result = (dsaParameters.P.Length + 4) / 8 * 8 * 8;
			}
			else if (IsEcdsa())
			{
				result = ecParameters.C();
			}
			else if (IsEdDsa())
			{
				result = edParameters.C();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Builds a store with the same keyType that holds only public values. Properties are not
		/// carried over. An EdDSA source whose v() check fails makes this throw.
		/// </summary>
		public KeyStore CopyKey()
		{
			KeyStore copy = new KeyStore();
			copy.keyType = keyType;
			if (IsRsa())
			{
				copy.rsaParameters = ExportRsaPublic();
			}
			else if (IsDsa())
			{
				// For DSA this may derive and store Y in this instance as a side effect of
				// ExportDsaPublic.
				copy.dsaParameters = ExportDsaPublic();
			}
			else if (IsEcdsa())
			{
				copy.ecParameters = ExportEcdsaPublic();
			}
			else if (IsEdDsa())
			{
				copy.edParameters = ExportEdDsaPublic();
			}
			return copy;
		}

		/// <summary>
		/// Compares every stored field, private ones included, and counts two null arrays as equal.
		/// Stores of different types never match. Two empty stores (keyType 0) also compare
		/// unequal. other must not be null.
		/// </summary>
		public bool KeyEquals(KeyStore other)
		{
			if (IsRsa() && other.IsRsa())
			{
				return BytesEqual(rsaParameters.Exponent, other.rsaParameters.Exponent) && BytesEqual(rsaParameters.Modulus, other.rsaParameters.Modulus) && BytesEqual(rsaParameters.P, other.rsaParameters.P) && BytesEqual(rsaParameters.Q, other.rsaParameters.Q) && BytesEqual(rsaParameters.DP, other.rsaParameters.DP) && BytesEqual(rsaParameters.DQ, other.rsaParameters.DQ) && BytesEqual(rsaParameters.InverseQ, other.rsaParameters.InverseQ) && BytesEqual(rsaParameters.D, other.rsaParameters.D);
			}
			if (IsDsa() && other.IsDsa())
			{
				return BytesEqual(dsaParameters.P, other.dsaParameters.P) && BytesEqual(dsaParameters.Q, other.dsaParameters.Q) && BytesEqual(dsaParameters.G, other.dsaParameters.G) && BytesEqual(dsaParameters.Y, other.dsaParameters.Y) && BytesEqual(dsaParameters.J, other.dsaParameters.J) && BytesEqual(dsaParameters.X, other.dsaParameters.X) && BytesEqual(dsaParameters.Seed, other.dsaParameters.Seed) && dsaParameters.Counter == other.dsaParameters.Counter;
			}
			if (IsEcdsa() && other.IsEcdsa())
			{
				// fki is not part of either elliptic-curve comparison, so blobs that differ only
				// in fki compare equal.
				return ecParameters.fkl == other.ecParameters.fkl && BytesEqual(ecParameters.b, other.ecParameters.b) && BytesEqual(ecParameters.fkh, other.ecParameters.fkh) && BytesEqual(ecParameters.fkg, other.ecParameters.fkg);
			}
			if (IsEdDsa() && other.IsEdDsa())
			{
				return edParameters.fkl == other.edParameters.fkl && BytesEqual(edParameters.fkj, other.edParameters.fkj) && BytesEqual(edParameters.fkk, other.edParameters.fkk);
			}
			return false;
		}

		/// <summary>
		/// Returns the store to keyType 0. The elliptic-curve blobs get fresh instances, so arrays
		/// that earlier exports handed out are not touched.
		/// </summary>
		public void Reset()
		{
			keyType = 0;
			rsaParameters = default(RSAParameters);
			dsaParameters = default(DSAParameters);
			ecParameters = new EccKeyBlob();
			edParameters = new EccKeyBlob();
			properties.Clear();
		}

		/// <summary>
		/// Validates the input first. A missing Modulus, or a missing pair of Exponent and D,
		/// throws code 280 before any arithmetic runs.
		/// </summary>
		private RSAParameters CompleteRsaParameters(RSAParameters parameters)
		{
			if (parameters.Modulus == null)
			{
				throw new ArchiveException(280, "RSA key data contained no modulus.");
			}
			if (parameters.Exponent == null && parameters.D == null)
			{
				throw new ArchiveException(280, "RSA key data contained no public or private values.");
			}
			try
			{
				// Derivation runs only with D, Exponent, P and Q all present. DP and DQ are
				// computed from D with P and with Q, and InverseQ from Q and P. Each is computed
				// only when it is null.
				if (parameters.D != null && parameters.Exponent != null && parameters.P != null && parameters.Q != null)
				{
					BigNumber2 privateExponent = new BigNumber2(1, parameters.D);
					BigNumber2 prime1 = new BigNumber2(1, parameters.P);
					BigNumber2 prime2 = new BigNumber2(1, parameters.Q);
					if (parameters.DP == null)
					{
						parameters.DP = privateExponent.lv(prime1.W(BigNumber2.fop)).s();
					}
					if (parameters.DQ == null)
					{
						parameters.DQ = privateExponent.lv(prime2.W(BigNumber2.fop)).s();
					}
					if (parameters.InverseQ == null)
					{
						parameters.InverseQ = prime2.lb(prime1).s();
					}
				}
			}
			catch (Exception)
			{
				// Any failure inside the big-number arithmetic is reported as one ArchiveException
				// with code 280, and the original exception is not kept.
				throw new ArchiveException(280, "Could not validate RSA key data.");
			}
			return parameters;
		}

		/// <summary>
		/// Requires P, Q and G and at least one of Y or X. When Y is absent, it is computed from G,
		/// X and P with BigNumber2. A present Y is never recomputed.
		/// </summary>
		private DSAParameters CompleteDsaParameters(DSAParameters parameters)
		{
			if (dsaParameters.P == null || dsaParameters.Q == null || parameters.G == null)
			{
				throw new ArchiveException(280, "DSA key data is missing one or more parameters.");
			}
			if (parameters.Y == null && parameters.X == null)
			{
				throw new ArchiveException(280, "DSA key data contained no public or private values.");
			}
			if (parameters.Y == null)
			{
				BigNumber2 generator = new BigNumber2(1, parameters.G);
				BigNumber2 prime = new BigNumber2(1, parameters.P);
				BigNumber2 privateValue = new BigNumber2(1, parameters.X);
				parameters.Y = generator.p(privateValue, prime).s();
			}
			return parameters;
		}

		/// <summary>
		/// Returns an empty string when no name has been set. A stored name is read through
		/// SystemUtils.SyncGet.
		/// </summary>
		public string GetKeyName()
		{
			if (!properties.ContainsKey("__KEY_NAME__"))
			{
				return "";
			}
			return (string)SystemUtils.SyncGet(properties, "__KEY_NAME__");
		}

		public void SetKeyName(string keyName)
		{
			SystemUtils.SyncSet(properties, "__KEY_NAME__", keyName);
		}

		public void SetPublicKeyPem(byte[] pemBody)
		{
			SystemUtils.SyncSet(this.properties, "__PUBLIC_KEY_PEM_BODY__", pemBody);
		}

		/// <summary>
		/// Returns ByteConstants.DefaultKey when no PEM body has been stored, so callers never get
		/// null for a missing entry.
		/// </summary>
		public byte[] GetPublicKeyPem()
		{
			if (!SystemUtils.SyncContains(properties, "__PUBLIC_KEY_PEM_BODY__"))
			{
				return ByteConstants.DefaultKey;
			}
			return (byte[])SystemUtils.SyncGet(properties, "__PUBLIC_KEY_PEM_BODY__");
		}

		/// <summary>
		/// Two nulls compare equal, and exactly one null compares unequal. Only when both arrays
		/// exist is their content compared.
		/// </summary>
		private bool BytesEqual(byte[] first, byte[] second)
		{
			if (first == null && second == null)
			{
				return true;
			}
			if (first != null && second != null && ByteBuffer.ContentEquals(first, second))
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Per-connection adapter. Every outgoing callback is passed to the owning ServerHost together
	/// with this connection's name, which the host uses to find the connection.
	/// </summary>
	internal class ConnectionHandler : ChannelInfo, ICloneable, IBufferWriter2
	{
		private ServerHost server = null;
		/// <summary>
		/// Set by InitializeState to 16 or 0. While positive, it lets ReceiveData drop one leading
		/// chunk that starts with a fixed four-byte pattern.
		/// </summary>
		private int replySkip = 0;
		protected internal bool suspended = false;
		protected internal string name = null;
		private byte[] receiveBuffer = ByteConstants.DefaultKey;
		internal ConnectionHandler(ServerHost host, Socket socket, object state, string connectionName)
			: base(null, socket, state)
		{
			server = host;
			name = connectionName;
		}

		/// <summary>
		/// The message is dropped when Diagnostics2.bRP() returns null.
		/// </summary>
		public void ForwardMessage(string message)
		{
			if (Diagnostics2.bRP() != null)
			{
				Diagnostics2.bRP().bbt(message);
			}
		}

		/// <summary>
		/// Casts the diagnostics object to TlsProtocolHandler and returns its cipher pattern. With
		/// no such object, it returns "*".
		/// </summary>
		public string GetRemoteUser()
		{
			if (Diagnostics2.bRP() != null)
			{
				return ((TlsProtocolHandler)(object)Diagnostics2.bRP()).GetCipherPattern();
			}
			return "*";
		}

		public override void SetSuspended(bool value)
		{
			suspended = value;
		}

		public override bool IsSuspended()
		{
			return suspended;
		}

		public virtual void DispatchRequest(StreamWrapper request)
		{
			vc(request);
		}

		public string GetName()
		{
			return name;
		}

		public override void InitializeState()
		{
			replySkip = mK() ? 16 : 0;
		}

		/// <summary>
		/// The channel's status, release, reply and message calls map to RemoveConnection,
		/// CloseById, DisconnectClient and LogMessage on the server.
		/// </summary>
		public override void SendStatusCode(int code, string text)
		{
			server.RemoveConnection(name, code, text);
		}

		public override void ReleaseClient()
		{
			server.CloseById(name);
		}

		/// <summary>
		/// replySkip is cleared on both branches, so at most one chunk, the first after
		/// InitializeState, can be held back. When replySkip is positive, data must hold at least
		/// four bytes.
		/// </summary>
		public override void ReceiveData(byte[] data, bool endOfLine)
		{
			if (replySkip <= 0 || data[0] != 20 || data[1] != 0 || data[2] != 0 || data[3] != 12)
			{
				replySkip = 0;
				// Chunks that do not match the pattern go to the server unchanged with their
				// endOfLine flag.
				server.SendData(name, data, endOfLine);
			}
			else
			{
				replySkip = 0;
			}
		}

		public override void SendReply(int code, string text)
		{
			server.DisconnectClient(name, code, text);
		}

		public override void SendMessage(int code, string text)
		{
			server.LogMessage(name, code, text);
		}

		public override void SendPayload(byte[] data, string first, string second, string third, bool[] flags)
		{
			server.NotifyData(name, data, first, second, third, flags);
		}

		public override void SendText(string text)
		{
			server.NotifyStatus(name, text);
		}

		/// <summary>
		/// The key argument is not forwarded. The server is addressed only by this connection's
		/// name, the same way SendPayload does.
		/// </summary>
		public void WriteBinaryRow(string key, byte[] data, string first, string second, string third, bool[] flags)
		{
			server.NotifyData(name, data, first, second, third, flags);
		}

		public void WriteAttribute(string key, string value)
		{
			server.NotifyStatus(name, value);
		}

		public void WriteTableRow(string key, string first, string second, int[] numbers, string[] names, string[] values, string[] extras)
		{
			server.NotifyEvent(name, first, second, numbers, names, values, extras);
		}

		/// <summary>
		/// Always throws code 702. A connection is tied to one socket and one name, so it cannot be
		/// duplicated.
		/// </summary>
		public virtual object Clone()
		{
			throw new ArchiveException(702, "Clone is not supported by Connection.");
		}
	}

	/// <summary>
	/// Growable byte buffer with a single cursor, readPosition, shared by writes and reads, and
	/// length counting the valid bytes. Writes land at the cursor but always add to length, so they
	/// append correctly only with the cursor at the end. A written buffer needs Rewind or
	/// SetPosition before it is read.
	/// </summary>
	internal class PacketBuffer
	{
		protected internal byte[] data = ByteConstants.DefaultKey;
		protected internal int length = 0;
		protected internal ByteOrderCodec codec = null;
		protected internal int readPosition = 0;
		protected internal bool growable = false;
		/// <summary>
		/// CreateCodec is virtual and runs inside the base constructor. An override therefore must
		/// not depend on fields that a derived constructor sets.
		/// </summary>
		internal PacketBuffer()
		{
			codec = this.CreateCodec();
		}
		internal PacketBuffer(byte[] buffer, int offset, int count)
			: this()
		{
			SetSegment(buffer, offset, count);
		}
		internal PacketBuffer(byte[] buffer)
			: this(buffer, 0, buffer.Length)
		{
		}
		/// <summary>
		/// The new array is exposed only as spare capacity. Resetting length to 0 makes the first
		/// write start at index 0 with the cursor already there.
		/// </summary>
		internal PacketBuffer(int capacity)
			: this(new byte[capacity])
		{
			length = 0;
		}
		protected internal virtual ByteOrderCodec CreateCodec()
		{
			return new DefaultByteOrderCodec();
		}
		/// <summary>
		/// Builds a shorter array without bytes offset to offset+count-1. For example, with length
		/// 10, offset 2 and count 3, bytes 0-1 and 5-9 become a 7-byte array.
		/// </summary>
		public void RemoveRange(int offset, int count)
		{
			if (offset + count > length)
			{
				throw new ArchiveException("");
			}
			byte[] array = new byte[length - count];
			if (offset > 0)
			{
				IoUtil.CopyRange(data, 0, array, 0, offset);
			}
			IoUtil.CopyRange(data, offset + count, array, offset, array.Length - offset);
			data = array;
			// After removal, the cursor sits at the new end, ready for further appends, not at
			// offset.
			readPosition = data.Length;
			length = data.Length;
		}
		public void SetData(byte[] buffer)
		{
			data = buffer;
			length = buffer.Length;
		}
		/// <summary>
		/// When the whole array is given, it is stored by reference, so later changes by the caller
		/// show through. Any other range goes through StringHelper.yV.
		/// </summary>
		public void SetSegment(byte[] buffer, int offset, int count)
		{
			if (offset == 0 && count == buffer.Length)
			{
				SetData(buffer);
			}
			else
			{
				SetData(StringHelper.yV(buffer, offset, count));
			}
		}
		public void SetByteAt(int index, byte b)
		{
			data[index] = b;
		}
		public byte GetByteAt(int index)
		{
			return data[index];
		}
		/// <summary>
		/// The positional setters and getters work on absolute indexes. They move neither the
		/// cursor nor length, and they never grow the array.
		/// </summary>
		public void SetInt16At(int index, long value)
		{
			codec.WriteInteger(value, data, index, 2);
		}
		public int GetInt16At(int index)
		{
			// The 16-bit value is narrowed to short before widening, so the result is
			// sign-extended, unlike ReadUInt16.
			return (short)codec.ReadInteger(data, index, 2);
		}
		public void SetInt32At(int index, long value)
		{
			codec.WriteInteger(value, data, index, 4);
		}
		public int GetInt32At(int index)
		{
			return (int)codec.ReadInteger(data, index, 4);
		}
		public void SetInt24At(int index, int value)
		{
			codec.WriteInteger(value, data, index, 3);
		}
		public int GetInt24At(int index)
		{
			return (int)codec.ReadInteger(data, index, 3);
		}
		public byte[] GetSegment(int offset, int count)
		{
			return StringHelper.yV(data, offset, count);
		}
		public virtual int GetLength()
		{
			return length;
		}
		/// <summary>
		/// count is clamped twice, first to the bytes left in the source and then to the room left
		/// in destination. Copying 10 bytes from index 6 of a length-12 buffer into a 5-byte array
		/// at index 1 moves 4 bytes.
		/// </summary>
		public virtual void CopyTo(int sourceIndex, int count, byte[] destination, int destinationIndex)
		{
			count = Math.Min(length - sourceIndex, count);
			count = Math.Min(destination.Length - destinationIndex, count);
			IoUtil.CopyRange(data, sourceIndex, destination, destinationIndex, count);
		}
		public int GetPosition()
		{
			return readPosition;
		}
		public void SetPosition(int position)
		{
			readPosition = position;
		}
		public void Skip(int count)
		{
			readPosition += count;
		}
		/// <summary>
		/// Drops the contents and puts both the cursor and length back to 0.
		/// </summary>
		public virtual void Reset()
		{
			data = ByteConstants.DefaultKey;
			readPosition = (length = 0);
		}
		public void Rewind()
		{
			readPosition = 0;
		}
		public int RemainingCount()
		{
			return GetLength() - GetPosition();
		}
		/// <summary>
		/// When length fills the whole array, the internal array itself is returned, and writing to
		/// it changes the buffer.
		/// </summary>
		public virtual byte[] ToArray()
		{
			if (length != data.Length)
			{
				return StringHelper.yV(data, 0, length);
			}
			return data;
		}
		/// <summary>
		/// The raw backing array may be longer than length, and the bytes past length are not valid
		/// data.
		/// </summary>
		public byte[] GetBuffer()
		{
			return data;
		}
		public byte[] SliceFrom(int offset)
		{
			return StringHelper.yV(data, offset, length - offset);
		}
		/// <summary>
		/// num is how many bytes the array lacks for count more bytes at the cursor. For data of
		/// 10, cursor 8 and count 6, num is 4. A growable buffer then allocates 14 + 14/2 = 21
		/// bytes; otherwise it allocates exactly 14.
		/// </summary>
		protected internal void EnsureCapacity(int count)
		{
			int num = readPosition + count - data.Length;
			if (num <= 0)
			{
				return;
			}
			if (growable)
			{
				byte[] array = new byte[data.Length + num + (data.Length + num) / 2];
				// Only the bytes before the cursor are copied into the new array, so bytes stored
				// past the cursor are lost on growth.
				IoUtil.CopyRange(data, 0, array, 0, readPosition);
				data = array;
			}
			else
			{
				byte[] array = new byte[data.Length + num];
				IoUtil.CopyRange(data, 0, array, 0, readPosition);
				data = array;
			}
		}
		public void Append(byte[] buffer)
		{
			AppendRange(buffer, 0, buffer.Length);
		}
		/// <summary>
		/// Capacity is checked first, then the bytes are copied at the cursor. The cursor and
		/// length both advance by count.
		/// </summary>
		public void AppendRange(byte[] buffer, int offset, int count)
		{
			EnsureCapacity(count);
			IoUtil.CopyRange(buffer, offset, data, readPosition, count);
			readPosition += count;
			length += count;
		}
		public void AppendCString(string text)
		{
			byte[] array = StringHelper.rZ(text);
			int num = 0;
			// Only the bytes before any embedded zero are written. A terminator is always
			// appended, so exactly one zero always ends the field.
			while (num < array.Length && array[num] != 0)
			{
				num++;
			}
			AppendRange(array, 0, num);
			WriteByteValue(0);
		}
		public void WriteBool(bool value)
		{
			WriteByte(value ? ((byte)1) : ((byte)0));
		}
		public void WriteByteValue(int value)
		{
			WriteByte((byte)value);
		}
		public void WriteByte(byte value)
		{
			EnsureCapacity(1);
			byte[] array = data;
			int num = readPosition;
			readPosition = num + 1;
			array[num] = value;
			length++;
		}
		public void WriteUInt16(int value)
		{
			WriteNumber(value, 2);
		}
		public void WriteInt16(short value)
		{
			WriteNumber(value, 2);
		}
		public void WriteInt24(int value)
		{
			WriteNumber(value, 3);
		}
		public void WriteInt32(int value)
		{
			WriteNumber(value, 4);
		}
		public void WriteUInt32(long value)
		{
			WriteNumber(value, 4);
		}
		public void WriteInt64(long value)
		{
			WriteNumber(value, 8);
		}
		/// <summary>
		/// The codec writes the low size bytes in its own byte order. Every fixed-width writer
		/// above funnels through here.
		/// </summary>
		private void WriteNumber(long value, int size)
		{
			EnsureCapacity(size);
			codec.WriteInteger(value, data, readPosition, size);
			readPosition += size;
			length += size;
		}
		public void WriteEncoded(string text, string encoding)
		{
			WriteBytesPrefixed(StringHelper.sk(text, encoding));
		}
		public void WriteString(string text)
		{
			WriteBytesPrefixed(StringHelper.rZ(text));
		}
		public virtual void WriteBytesPrefixed(byte[] buffer)
		{
			WriteLengthPrefixed(buffer, 0, buffer.Length);
		}
		/// <summary>
		/// Room for the 4-byte count and the payload is made in one step, so the array grows at
		/// most once for the pair.
		/// </summary>
		public void WriteLengthPrefixed(byte[] buffer, int offset, int count)
		{
			EnsureCapacity(count + 4);
			WriteInt32(count);
			AppendRange(buffer, offset, count);
		}
		/// <summary>
		/// count bytes at the cursor are filled by CryptoFacade.FillRandomBytes and counted as data
		/// like any other write.
		/// </summary>
		public void WritePadding(int count)
		{
			EnsureCapacity(count);
			CryptoFacade.FillRandomBytes(data, readPosition, count);
			readPosition += count;
			length += count;
		}
		/// <summary>
		/// Throws code 0 when fewer than count valid bytes remain after the cursor. Fixed-size
		/// reads call it so they never read past length.
		/// </summary>
		protected internal void EnsureReadable(int count)
		{
			if (readPosition + count > length)
			{
				throw new ArchiveException(0, "Packet too short.");
			}
		}
		/// <summary>
		/// Unlike ReadBytes, a short read is not an error here. count is clamped to what remains,
		/// and the number copied is returned, which is 0 at the end.
		/// </summary>
		public int ReadInto(byte[] buffer, int offset, int count)
		{
			count = Math.Min(length - readPosition, count);
			IoUtil.CopyRange(data, readPosition, buffer, offset, count);
			readPosition += count;
			return count;
		}
		/// <summary>
		/// Fails before allocating when too few bytes remain, so a returned array is always
		/// completely filled.
		/// </summary>
		public byte[] ReadBytes(int count)
		{
			EnsureReadable(count);
			byte[] array = new byte[count];
			ReadInto(array, 0, count);
			return array;
		}
		public byte[] ReadRemaining()
		{
			return ReadBytes(length - readPosition);
		}
		/// <summary>
		/// The string covers the bytes from the cursor up to the first zero, or up to length. For
		/// "ab\0c" from cursor 0, it returns "ab" and leaves the cursor at 3, just past the
		/// terminator.
		/// </summary>
		public string ReadCString()
		{
			int num = 0;
			num = readPosition;
			while (num < length && data[num] != 0)
			{
				num++;
			}
			if (num > length)
			{
				string retStr;
				retStr = "Could not find null terminator for string.";
				throw new ArchiveException(0, retStr);
			}
			string result = StringHelper.yO(data, readPosition, num - readPosition);
			readPosition = num + 1;
			return result;
		}
		public bool ReadBool()
		{
			return ReadByte() != 0;
		}
		public byte ReadByte()
		{
			EnsureReadable(1);
			byte[] array = data;
			int num = readPosition;
			readPosition = num + 1;
			return array[num];
		}
		public long ReadUnsigned(int size)
		{
			EnsureReadable(size);
			long result = codec.ReadInteger(data, readPosition, size);
			readPosition += size;
			return result;
		}
		public short ReadInt16()
		{
			return (short)ReadUnsigned(2);
		}
		/// <summary>
		/// Masking keeps the result in 0..65535. ReadInt16 reads the same bytes as a signed value.
		/// </summary>
		public int ReadUInt16()
		{
			return (int)(ReadUnsigned(2) & 0xFFFF);
		}
		public int ReadInt24()
		{
			return (int)ReadUnsigned(3);
		}
		public int ReadInt32()
		{
			return (int)ReadUnsigned(4);
		}
		public long ReadInt64()
		{
			return ReadUnsigned(8);
		}
		public string ReadEncodedString(string encoding)
		{
			return StringHelper.sT(ReadBlock(), encoding);
		}
		public string ReadString()
		{
			return StringHelper.rf(ReadBlock());
		}
		/// <summary>
		/// Reads a 4-byte count and then exactly that many bytes. This matches WriteLengthPrefixed,
		/// and ReadString and ReadEncodedString are built on it.
		/// </summary>
		public virtual byte[] ReadBlock()
		{
			return ReadBytes(ReadInt32());
		}
		/// <summary>
		/// The prefix counts bits, rounded up to whole bytes. 12 bits give (12+7)/8 = 2 bytes, 8
		/// bits give 1, and 0 gives 0.
		/// </summary>
		public virtual byte[] ReadBlockBits()
		{
			return ReadBytes((ReadInt32() + 7) / 8);
		}
	}

	/// <summary>
	/// Same buffer behaviour as PacketBuffer, but every multi-byte integer goes through
	/// AlternateByteOrderCodec.
	/// </summary>
	internal sealed class AlternatePacketBuffer : PacketBuffer
	{
		internal AlternatePacketBuffer()
		{
		}
		internal AlternatePacketBuffer(byte[] buffer, int offset, int count)
			: this()
		{
			SetSegment(buffer, offset, count);
		}
		internal AlternatePacketBuffer(byte[] buffer)
			: this(buffer, 0, buffer.Length)
		{
		}
		/// <summary>
		/// This override is what the base constructor calls, so the alternate codec is in place
		/// before any data is set.
		/// </summary>
		protected internal override ByteOrderCodec CreateCodec()
		{
			return new AlternateByteOrderCodec();
		}
	}

	

	/// <summary>
	/// Reads and writes an integer of count bytes at an offset. PacketBuffer sends every 16-, 24-,
	/// 32- and 64-bit value through one instance.
	/// </summary>
	internal abstract class ByteOrderCodec
	{
		public abstract void WriteInteger(long value, byte[] buffer, int offset, int count);

		public abstract long ReadInteger(byte[] buffer, int offset, int count);

		protected ByteOrderCodec()
		{
		}
	}

	/// <summary>
	/// The codec that PacketBuffer builds unless a subclass overrides CreateCodec. It writes with
	/// StringHelper.d and reads with StringHelper.yc.
	/// </summary>
	internal sealed class DefaultByteOrderCodec : ByteOrderCodec
	{
		public override void WriteInteger(long value, byte[] buffer, int offset, int count)
		{
			StringHelper.d(value, buffer, offset, count);
		}

		public override long ReadInteger(byte[] buffer, int offset, int count)
		{
			long result = StringHelper.yc(buffer, offset, count);
			return result;
		}

		public DefaultByteOrderCodec()
		{
		}
	}

	/// <summary>
	/// Chosen by AlternatePacketBuffer. It writes with StringHelper.s and reads with
	/// StringHelper.yf, so a value must be read with the same codec that wrote it.
	/// </summary>
	internal sealed class AlternateByteOrderCodec : ByteOrderCodec
	{
		public override void WriteInteger(long value, byte[] buffer, int offset, int count)
		{
			StringHelper.s(value, buffer, offset, count);
		}

		public override long ReadInteger(byte[] buffer, int offset, int count)
		{
			long result = StringHelper.yf(buffer, offset, count);
			return result;
		}

		public AlternateByteOrderCodec()
		{
		}
	}

	/// <summary>
	/// One WebDAV property with namespace, local name, status, source, target and value. It is
	/// filled through its constructor and setters.
	/// </summary>
	internal sealed class WebDavProperty : BaseComponent
	{
		private string localName;
		private int status;
		private string source;
		private string target;
		private string namespaceName;
		private string propertyValue;

		/// <summary>
		/// The parameterless form uses the "DAV:" namespace, status 0 and empty strings for
		/// everything else.
		/// </summary>
		public WebDavProperty() : this("DAV:", "", 0, "", "", "")
		{
		}

		public WebDavProperty(string namespaceValue, string localNameValue, int statusValue, string sourceValue, string targetValue, string valueText)
		{
			namespaceName = namespaceValue;
			localName = localNameValue;
			status = statusValue;
			source = sourceValue;
			target = targetValue;
			propertyValue = valueText;
		}

		public void SetValue(string text)
		{
			propertyValue = text;
		}

		public void SetLocalName(string text)
		{
			localName = text;
		}

		public void SetNamespaceName(string text)
		{
			namespaceName = text;
		}

		public void SetSource(string text)
		{
			source = text;
		}

		public void SetTarget(string text)
		{
			target = text;
		}

		/// <summary>
		/// A member-wise copy is independent here, because every field is a string or an int and
		/// strings cannot be changed in place.
		/// </summary>
		public override object Clone()
		{
			object obj = MemberwiseClone();
			return obj;
		}
	}

	/// <summary>
	/// One WebDAV lock with path, owner, scope, type, token, timeout and an enabled flag. Only the
	/// flag can be read back through a method.
	/// </summary>
	internal sealed class WebDavLock : BaseComponent
	{
		private string scope;
		private string lockType;
		private string token;
		private string owner;
		private string timeout;
		private string path;
		private bool enabled;
		public WebDavLock(string pathValue, string ownerValue, string scopeValue, string lockTypeValue, string tokenValue, string timeoutValue, bool enabledValue)
		{
			scope = scopeValue;
			lockType = lockTypeValue;
			token = tokenValue;
			owner = ownerValue;
			timeout = timeoutValue;
			path = pathValue;
			enabled = enabledValue;
		}

		public WebDavLock()
		{
			scope = "";
			lockType = "";
			token = "";
			owner = "";
			timeout = "";
			path = "";
			enabled = false;
		}

		public bool IsEnabled()
		{
			return enabled;
		}

		public override object Clone()
		{
			object retObj;
			retObj = MemberwiseClone();
			return retObj;
		}
	}

	/// <summary>
	/// One entry of a file listing. The constructors set path, display name, flags, size and
	/// modified date as given.
	/// </summary>
	internal sealed class FileEntry : BaseComponent
	{
		protected internal string path;
		protected internal string displayName;
		protected internal bool isDirectory;
		protected internal bool isHidden;
		protected internal long size;
		protected internal string modifiedDate;
		/// <summary>
		/// Neither constructor sets permissions, ownerName or groupName, so they keep these initial
		/// values.
		/// </summary>
		private int permissions = 0;
		private string ownerName = "";
		private string groupName = "";
		public FileEntry(string pathValue, string displayNameValue, bool isDirectoryValue, bool isHiddenValue, long sizeValue, string modifiedDateValue)
		{
			path = pathValue;
			displayName = displayNameValue;
			isDirectory = isDirectoryValue;
			isHidden = isHiddenValue;
			size = sizeValue;
			modifiedDate = modifiedDateValue;
		}

		public FileEntry()
		{
			path = "";
			displayName = "";
			isDirectory = false;
			isHidden = false;
			size = 0L;
			modifiedDate = "";
		}

		public string GetPath2()
		{
			return path;
		}

		public string GetDisplayName()
		{
			return displayName;
		}

		public bool GetIsDirectory()
		{
			return isDirectory;
		}

		public bool GetIsHidden()
		{
			return isHidden;
		}

		public long GetSize()
		{
			return size;
		}

		public string GetModifiedDate()
		{
			return modifiedDate;
		}

		/// <summary>
		/// The member-wise clone shares no mutable state, since all fields are strings or value
		/// types.
		/// </summary>
		public override object Clone()
		{
			object retObj;
			retObj = MemberwiseClone();
			return retObj;
		}
	}

	

}
