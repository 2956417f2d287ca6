/*
 * Turns RSA and DSA key parameters into XML element text, reads a whole file into a byte array,
 * formats a hash of a byte buffer as text, unwraps pattern-matched byte data, and decrypts a
 * buffer with a symmetric cipher. Both XML writers normalize the key first and then share
 * AppendElement, which skips absent components. File and decryption failures are all rethrown as
 * DecodeException with a numeric code: 303 or 305 for file problems, 271 for cipher problems.
 * DecryptCore picks a provider and key length from the algorithm name, has CipherWrapper produce
 * the key, chooses an IV, and then runs a single unpadded final transform.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;

namespace Codec
{
	sealed partial class AlgorithmFactory
	{
		/// <summary>
		/// The public elements Modulus and Exponent are always written, and the six private
		/// components only when includePrivate is set; since AppendElement skips null or empty
		/// arrays, a key without private parts yields no private elements.
		/// </summary>
		public static string ToXmlRsa(RSAParameters parameters, bool includePrivate)
		{
            // RSAParameters is a struct passed by value, so normalizing through ref changes only
            // this method's copy and never the caller's parameters.
            NormalizeRsaKey(ref parameters);
            MelmeTro.core.j2cs.ByteBuffer buffer = new MelmeTro.core.j2cs.ByteBuffer();
            buffer.Append("<RSAKeyValue>");
            AppendElement(buffer, "Modulus", parameters.Modulus);
            AppendElement(buffer, "Exponent", parameters.Exponent);
            if (includePrivate)
            {
                AppendElement(buffer, "P", parameters.P);
                AppendElement(buffer, "Q", parameters.Q);
                AppendElement(buffer, "DP", parameters.DP);
                AppendElement(buffer, "DQ", parameters.DQ);
                AppendElement(buffer, "InverseQ", parameters.InverseQ);
                AppendElement(buffer, "D", parameters.D);
            }
            buffer.Append("</RSAKeyValue>");
            // The result of BufferToString is cast with as, so any non-string result comes back as
            // null rather than throwing.
            return DecodeException.BufferToString<object>(buffer, 'ȫ', 'ɷ') as string;
		}

		/// <summary>
		/// The DSA public part is written in the order P, Q, G, Y, J, and X is added only for
		/// private output; empty components are omitted.
		/// </summary>
		public static string ToXmlDsa(DSAParameters parameters, bool includePrivate)
		{
            NormalizeDsaKey(ref parameters);
            MelmeTro.core.j2cs.ByteBuffer buffer = new MelmeTro.core.j2cs.ByteBuffer();
            buffer.Append("<DSAKeyValue>");
            AppendElement(buffer, "P", parameters.P);
            AppendElement(buffer, "Q", parameters.Q);
            AppendElement(buffer, "G", parameters.G);
            AppendElement(buffer, "Y", parameters.Y);
            AppendElement(buffer, "J", parameters.J);
            if (includePrivate)
            {
                AppendElement(buffer, "X", parameters.X);
            }
            buffer.Append("</DSAKeyValue>");
            return DecodeException.BufferToString<object>(buffer, '̤', '\u0378') as string;
		}

		/// <summary>
		/// Element names are fixed literals from the callers, so they are inserted without
		/// escaping; the value is passed through DataConverter.Transform and then converted to
		/// text.
		/// </summary>
		private static void AppendElement(MelmeTro.core.j2cs.ByteBuffer buffer, string name, byte[] value)
		{
			if (value == null || value.Length <= 0)
				return;
            buffer.Append(string.Format("<{0}>", name));
            buffer.Append(DataConverter.ToText(DataConverter.Transform(value, false)));
            buffer.Append(string.Format("</{0}>", name));
		}

		/// <summary>
		/// A null reader yields null instead of an empty array.
		/// </summary>
		private static byte[] ExtractBytes(BitReader value)
		{
            byte[] bytes = null;
            if (value != null)
            {
                bytes = value.ToByteArray();
            }
            return (bytes);
		}

		/// <summary>
		/// The buffer is sized from the JavaFile length before reading, so the file must not change
		/// size between that call and the read loop.
		/// </summary>
		public static byte[] ReadFileBytes2(string path)
		{
			FileReaderStream reader = null;
            try
            {
                reader = new FileReaderStream(path);
            }
            catch (IOException) {
                string message = ConstantLookup.GetString(5, 824803701, 19) + path + NodeWriter.DecryptString(typeof(Base64Decoder), 0, 2032564983, '8');
                // A failure while opening the file is code 303, whereas read failures and short
                // reads below are code 305.
                throw new DecodeException(303, message);
            }
			int length = (int) (new MelmeTro.core.j2cs.JavaFile(path)).ႠႤ();
			byte[] bytes = new byte[length];
			// Read in the file
			int offset = 0;
			int read = 0;
            try
            {
                // Reads repeat until Read returns 0; once offset reaches the length, the request
                // is for zero bytes, so a 10-byte file read as 6 then 4 bytes ends with offset 10.
                while ((read = reader.Read(bytes, offset, bytes.Length - offset)) > 0)
                    offset += read;
            }
            catch (IOException) {
                string message = BlockTransformer.DecodeString(208581428, null, 29, 2) + path + NodeWriter.DecryptString(typeof(MelmeTro.core.CertificateGeneratorForm), 6, 2032564977, '\u0012');
                throw new DecodeException(305, message);
            }
            finally
            {
                // Errors from Close are swallowed so they neither hide a read exception nor turn a
                // complete read into a failure.
                try
                {
                    reader.Close();
                }
                catch (IOException) {
                    // NOP
                }
			}

			// Ensure all the bytes have been read in
			if (offset < bytes.Length)
			{
				// Reaching here means the stream ended before the expected length was filled, for
				// example when the file shrank after being measured.
				string message = CodecProcessor.ConcatText<string, string, string>(StringResolver.Decode(4, typeof(TeaCore), 2007794931, null), path, NodeWriter.DecryptString(typeof(BigNumber), 2, 2032564981, 'p'), 1013, 971);
				throw new DecodeException(305, message);
			}
			return (bytes);
		}

		/// <summary>
		/// For null or empty data, no hash is computed and the preset default from
		/// StringResolver.Decode is returned, cast as string.
		/// </summary>
		public static string ComputeHashString(string algorithmName, byte[] data)
		{
			IEnumerable result = StringResolver.Decode(3, typeof(Block40), 2007796683, null);
			if (!(data == null || data.Length == 0))
			{
				object digest = SettingsStore.emptyBytes;
				try
				{
					// Any exception while creating or running the hash algorithm is swallowed,
					// leaving digest at SettingsStore.emptyBytes, which is then formatted just
					// like a real digest.
					digest = ChunkEncoder3.ComputeDigest<HashAlgorithm>(FileReaderStream.CreateHashAlgorithm<string>(algorithmName, 'ͻ', '͗') as HashAlgorithm, data, 'Ƴ', 'Ʋ');
				}
				catch (Exception) { }

				result = DataConverter.FormatDigest(DataConverter.EncodeRange(8, (byte[])digest, 0, ((byte[])digest).Length));
			}
			return result as string;
		}

		protected internal static byte[] DecodeAsn1Bytes(byte[] data)
		{
			// The bytes are converted to text and matched with the Cache pattern; when nothing
			// matches, the input array is returned unchanged.
			MatchCursor match = Cache.Search(DataConverter.ToText(data));
			if (!match.IsMatchFound())
				return data;
			// Group 9 of the match is converted back to bytes and passed through TrimLeadingZeros.
			return TrimLeadingZeros(DataConverter.FromText(match.GetGroupValue(9)));
		}

		public static byte[] TrimLeadingZeros(byte[] data)
		{
			// DropLeading is applied with a count of 1 only when IsTrimmed reports false;
			// otherwise the same array instance is returned.
			if (!DataConverter.IsTrimmed(data))
				data = DataConverter.DropLeading(1, data);
			return data;
		}

        /// <summary>
        /// Decrypts a message using a symmetric algorithm
        /// </summary>
        public static byte[] Decrypt(byte[] data, string salt, string algorithm, byte[] keyData, bool derive) { return DecryptCore(data, salt, algorithm, keyData, derive, null, 0, null); }

        /// <summary>
        /// Decrypts a message using the symmetric algorithm named by <paramref name="algorithm"/>
        /// </summary>
        public static byte[] DecryptCore(byte[] data, string salt, string algorithm, byte[] keyData, bool derive,
                               string password, int count, byte[] iv)
        {
            // A null algorithm, or one equal ignoring case to the decoded name, returns the input
            // untouched without decrypting.
            if (algorithm == null || MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(algorithm, NumberHelper.DecodeString(1, 1, 1108397796)))
                return data;

            SymmetricAlgorithm cipher = null; //This is abstract
            string providerName;
            int keyLength;
            // Three names select the first provider with a 24-byte key, one more name selects a
            // 16-byte key, and any other name throws 271 with the algorithm in the message.
            if (EqualityChecker.AreEqual<string, string>(algorithm, StringResolver.Decode(6, typeof(KeyMaterial), 2007794870, algorithm), 153, 225)
                || EqualityChecker.AreEqual<string, string>(algorithm, NodeWriter.DecryptString(typeof(ChunkEncoder), 1, 2032564749, 'Á'), 387, 507)
                || EqualityChecker.AreEqual<string, string>(algorithm, BlockTransformer.DecodeString(208581401, null, 4, 8), 679, 735))
            {
                providerName = CollectionVisitor.DecodeString(1539191781, count, 6, '\u0017');
                keyLength = 24;
            }
            else if (MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(algorithm, NodeWriter.DecryptString(typeof(TeaBlock), 0, 2032564743, '`')))
            {
                providerName = NumberHelper.DecodeString(7, 7, 1108394632);
                keyLength = 16;
            }
            else
            {
                string error = CodecProcessor.ConcatText<string, string, string>(ConstantLookup.GetString(5, 824803597, 7), algorithm, BlockTransformer.DecodeString(208580160, null, 29, 2), 947, 909);
                throw new DecodeException(271, error);
            }

            byte[] key = new byte[keyLength];
            // The zero IV of 8 bytes exists only when derive is true; otherwise it stays null and
            // is not used.
            byte[] zeroIv = null;
            if (derive)
                zeroIv = new byte[8];

            try
            {
                // Get cipher provider
                cipher = CryptoSetup.CreateAlgorithm(providerName) as SymmetricAlgorithm;
            }
            catch (Exception ex)
            {
                throw new DecodeException(271, DecodeException.FormatMessage(ex));
            }

            // Set mode
            CryptoSetup.SetMode(cipher, RoleGuard.EndsWithText<string, string>(algorithm, NumberHelper.DecodeString(count, 0, 1108397804), 517, 'ȩ') ? CipherMode.CFB : CipherMode.CBC);

            //Explicitly setting properties
            CryptoSetup.SetPadding(cipher, PaddingMode.None);
            try
            {
                CipherWrapper wrapper = new CipherWrapper();
                if (password != null)
                    wrapper.SetPassword(password);
                wrapper.SetSalt(salt);
                // Key material longer than 8 bytes is cut to its first 8 bytes for the wrapper,
                // while shorter or null material is passed through as is.
                wrapper.SetKey(keyData != null && keyData.Length > 8 ? DataConverter.ReadRange(keyData, 0, 8) : keyData);
                // The key array sized by the branch above is passed here together with count and
                // derive, and that same array is then given to the decryptor.
                wrapper.ProcessChunks(count, key, null, derive);

                // The IV is 8 zero bytes when deriving, otherwise the full untruncated keyData,
                // and a non-empty iv argument overrides both.
                byte[] ivBytes = derive ? zeroIv : keyData;
                if (iv != null && iv.Length > 0)
                    ivBytes = iv;

                ICryptoTransform transform = (ICryptoTransform)StringEquality.CreateDecryptor<SymmetricAlgorithm>(cipher, key, ivBytes, 82, ']');
                // With padding set to None, nothing is stripped, and input that is not a whole
                // number of blocks makes the transform throw, which is caught below.
                data = transform.TransformFinalBlock(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                // Every failure during key setup or decryption is wrapped as code 271, with the
                // inner exception's message placed between two fixed texts.
                string message = NodeWriter.DecryptString(typeof(ServiceManager), 1, 2032564756, '=') + DecodeException.FormatMessage(ex) + NodeWriter.DecryptString(typeof(StringTable), 0, 2032564983, '½');
                throw new DecodeException(271, message);
            }
            return data;
        }
    }
}
