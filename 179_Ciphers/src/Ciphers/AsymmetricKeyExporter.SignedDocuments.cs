/*
 * Builds a signed, versioned document from a public key, a subject, a serial number, a validity
 * window and optional extensions, then signs it, and checks such signatures. BuildSignedDocument
 * fills the Primary section in a fixed order: version, serial, issuer, dates, subject, public key,
 * extensions. It then signs the encoded Primary with either the issuer's key or the document's own
 * key and stores the result in Finalizer. VerifySignedDocument re-encodes Primary and checks
 * Finalizer against the identity's RSA or DSA key, using the algorithm name recorded in Validator
 * at signing time.
 */
using System;
using System.Security.Cryptography;
namespace Ciphers {
#pragma warning disable 109, 114, 219, 429, 168, 162
	internal sealed partial class AsymmetricKeyExporter {

		/// <summary>
		/// The key type is chosen from the runtime type of key: DSAParameters, FormControlHelper,
		/// or otherwise a default tag. The later branches compare this tag to decide how the public
		/// key is encoded and how the document is self-signed, and those branches cast key to the
		/// matching structure.
		/// </summary>
		public static AlternateSessionHandler BuildSignedDocument(object key, string subject, int serialNumber, int startOffsetDays, int validDays, FeedSession issuer, global::MelmeTro.core.j2cs.JavaVector extensions, string algorithm) {
			string keyType = SecureBlobLoader.DecodeString(1, 1889559567, '\u001E');
			// The algorithm argument only survives for the default key type. DSA and
			// FormControlHelper keys overwrite hashName below.
			string hashName = NormalizeAlgorithmName(algorithm);
			if (key is DSAParameters) {
				keyType = ConfigWriter.DecodeString(1221375512, 3L, 6);
				hashName = StringTable2.DecodeString(1617505036, typeof(TextMatcher), 2);
			} else if (key is FormControlHelper) {
				keyType = EncodedRecord.DecodeString(null, 2130590880, 0, validDays);
				hashName = Program.DecryptString(620699637, typeof(ControlAdapter.ItemListAdapter), 0, subject);
			}

			LookupTable version = new LookupTable();
			// Version value 2 is stored as is in the version record.
			version.Ⴃ = 2;
			AlternateSessionHandler document = new AlternateSessionHandler();
			document.Primary.Ⴃ.Ⴀ = version;
			// Sign 1 makes the serial's bytes read as a non-negative magnitude before they are
			// re-encoded.
			document.Primary.Ⴄ.Payload = new BigNumber(1, ByteConverter.GetBytes32(serialNumber)).ႠႨ();

			// Without an issuer the issuer name is the subject itself, matching the self-signing
			// path further down.
			if (issuer != null) {
				document.Primary.pw.Ⴃ = ParseRecords(issuer.ReadTag());
			} else {
				document.Primary.pw.Ⴃ = ParseRecords(subject);
			}

			// notBefore is the base date plus startOffsetDays. notAfter is the base plus
			// startOffsetDays plus validDays. With an offset of -1 and 365 valid days, notBefore
			// is base-1 and notAfter is base+364.
			DateTime notBefore = BlockWriter.Ⴈ('Ϡ', 906);
			document.Primary.px.Ⴈ.Payload = FormatDate(OutputFilter.AddDaysValue(ref notBefore, startOffsetDays, 'ľ', 296));
			DateTime notAfter = BlockWriter.Ⴈ('Á', 171);
			notAfter = OutputFilter.AddDaysValue(ref notAfter, startOffsetDays, 'ƺ', 428);
			document.Primary.px.Ⴓ.Payload = FormatDate(OutputFilter.AddDaysValue(ref notAfter, validDays, 'Ƚ', 555));

			document.Primary.Ⴀ.Ⴃ = ParseRecords(subject);

			if (PrimeSieve.StringEquals<string, string>(keyType, SecureBlobLoader.DecodeString(3, 1889559565, 'a'), 748, '˦')) {
				RSAParameters rsa = (RSAParameters)key;
				Decompressor publicKey = new Decompressor();
				publicKey.Backward.Payload = PadWithSignByte(rsa.Exponent);
				publicKey.Forward.Payload = PadWithSignByte(rsa.Modulus);
				byte[] encoded = publicKey.GetBytes();
				// The extra leading byte stays zero because new arrays are zero-filled. For a
				// 140-byte encoding, bits is 141 bytes long and bits[0] is 0.
				byte[] bits = new byte[encoded.Length + 1];
				GeneralHelpers.CopyArray(encoded, 0, bits, 1, encoded.Length);
				document.Primary.py.Ⴀ.Ⴈ.Ⴐ = SecureBlobLoader.DecodeString(8, 1889559558, '\u0017');
				document.Primary.py.Ⴈ.Payload = bits;
				document.Primary.py.Ⴍ = publicKey;
				// The name written here must match the one written to Validator later, because
				// verification picks its hash from Validator.
				document.Primary.Ⴐ.Ⴈ.Ⴐ = hashName;
			} else if (PrimeSieve.StringEquals<string, string>(keyType, ConfigWriter.DecodeString(1221375512, 15L, 6), 31, '\u0015')) {
				DSAParameters dsa = (DSAParameters)key;
				TrailerEncoder parameters = new TrailerEncoder();
				parameters.FooterState.Payload = PadWithSignByte(dsa.G);
				parameters.ChunkState.Payload = PadWithSignByte(dsa.P);
				parameters.TailState.Payload = PadWithSignByte(dsa.Q);
				BranchNode publicKey = new BranchNode();
				publicKey.Payload = PadWithSignByte(dsa.Y);
				byte[] encoded = publicKey.GetBytes();
				byte[] bits = new byte[encoded.Length + 1];
				GeneralHelpers.CopyArray(encoded, 0, bits, 1, encoded.Length);
				document.Primary.py.Ⴀ.Ⴈ.Ⴐ = ConfigWriter.DecodeString(1221375518, 10L, 0);
				document.Primary.py.Ⴈ.Payload = bits;
				document.Primary.py.Ⴍ = publicKey;
				document.Primary.py.Ⴀ.Ⴅ = parameters;
				document.Primary.Ⴐ.Ⴈ.Ⴐ = hashName;
			} else if (PrimeSieve.StringEquals<string, string>(keyType, EncodedRecord.DecodeString(null, 2130590883, 3, 12), 599, 'ɝ')) {
				FormControlHelper curveKey = (FormControlHelper)key;
				// Both point components are required to encode the public point, so a partial key
				// is rejected before anything is written.
				if (curveKey.Trailer == null || curveKey.Digest == null) {
					throw new TextCodecException(StringResolver.DecodeString(null, 5, null, 985242283));
				}
				byte[] point = RsaCodecBase.EncodeSequence(curveKey.Trailer, curveKey.Digest, curveKey.Stage) as byte[];
				ControlBinder publicKey = new ControlBinder(point);
				byte[] bits = new byte[point.Length + 1];
				GeneralHelpers.CopyArray(point, 0, bits, 1, point.Length);
				document.Primary.py.Ⴀ.Ⴈ.Ⴐ = EncodedRecord.DecodeString(null, 2130590888, 8, 0);
				document.Primary.py.Ⴈ.Payload = bits;
				document.Primary.py.Ⴍ = publicKey;
				Buffer curve = new Buffer();
				curve.Ⴐ = CngRsaCipher.ႣႰ(curveKey.Stage);
				// The curve decides the algorithm name and replaces the value set near the top for
				// this key type.
				hashName = GetAlgorithmName(curveKey.Stage);
				document.Primary.py.Ⴀ.Ⴅ = curve;
				document.Primary.Ⴐ.Ⴈ.Ⴐ = hashName;
			}

			// The extension block is switched on only when at least one entry exists. A null or
			// empty vector leaves it untouched.
			if (extensions != null && extensions.Size() > 0) {
				document.Primary.qa.Active = true;
				ChildContainer list = new ListWriter();
				for (int index = 0; index < extensions.Size(); index++) {
					SignedPayload item = (SignedPayload)extensions.Get(index);
					object name = item.GetText();
					NodeWriter node = new NodeWriter();
					node.Primary.Ⴐ = name as string;
					node.Nested.Payload = item.GetBytes();
					// A true flag is written as the single byte 0xFF. A false flag only
					// deactivates that field.
					if (item.GetFlag()) {
						node.Secondary.Active = true;
						node.Secondary.Payload = new byte[] { 255 };
					} else {
						node.Secondary.Active = false;
					}
					list.AddChild(node);
				}
				((FrameReader)document.Primary.qa).Payload = list.GetBytes();
			}

			byte[] signature = null;
			// With an issuer present, its flag value picks the signer: 1 is RSA, 2 is DSA and 3
			// throws. The document's own key is then used only for the embedded public key.
			if (issuer != null) {
				if (issuer.ReadFlags() == 1) {
					document.Validator.Ⴈ.Ⴐ = hashName;
					RSAParameters rsaKey = (RSAParameters)DecodeKeyPair(issuer);
					Pkcs1RsaProvider signer = new Pkcs1RsaProvider();
					CoreHelpers.ImportKey<RSA>(signer, rsaKey, '{', 82);
					signature = signer.SignHash(document.Primary.GetBytes(), (object)CreateHashAlgorithm(hashName));
				} else if (issuer.ReadFlags() == 2) {
					document.Validator.Ⴈ.Ⴐ = hashName;
					DSAParameters dsaKey = (DSAParameters)DecodeDsaKey(issuer);
					ManagedDsa signer = new ManagedDsa();
					signer.ImportParameters(dsaKey);
					byte[] raw = signer.SignData(document.Primary.GetBytes());
					ChunkEncoder pair = new ChunkEncoder();
					// The raw DSA signature is r followed by s, in two equal halves. The two
					// halves are written as separate integers.
					pair.HeaderState.Payload = ByteConverter.Slice(raw, 0, raw.Length / 2);
					// With a 40-byte raw signature, r is bytes 0–19 and s is bytes 20–39.
					pair.BodyState.Payload = ByteConverter.Slice(raw, raw.Length / 2, raw.Length / 2);
					signature = pair.GetBytes();
				} else if (issuer.ReadFlags() == 3) {
					throw new TextCodecException(ContextHolder.DecodeString(110437396, 0, typeof(ScratchBuffers)));
				}
			} else if (PrimeSieve.StringEquals<string, string>(keyType, SecureBlobLoader.DecodeString(0, 1889559566, '\u0095'), 132, '\u008E')) {
				document.Validator.Ⴈ.Ⴐ = hashName;
				Pkcs1RsaProvider signer = new Pkcs1RsaProvider();
				CoreHelpers.ImportKey<RSA>(signer, (RSAParameters)key, 'ɰ', 601);
				signature = signer.SignHash(document.Primary.GetBytes(), (object)CreateHashAlgorithm(hashName));
			} else if (PrimeSieve.StringEquals<string, string>(keyType, ConfigWriter.DecodeString(1221375517, 3L, 3), 731, 'ˑ')) {
				document.Validator.Ⴈ.Ⴐ = hashName;
				ManagedDsa signer = new ManagedDsa();
				signer.ImportParameters((DSAParameters)key);
				byte[] raw = signer.SignData(document.Primary.GetBytes());
				ChunkEncoder pair = new ChunkEncoder();
				pair.HeaderState.Payload = ByteConverter.Slice(raw, 0, raw.Length / 2);
				pair.BodyState.Payload = ByteConverter.Slice(raw, raw.Length / 2, raw.Length / 2);
				signature = pair.GetBytes();
			} else if (PrimeSieve.StringEquals<string, string>(keyType, EncodedRecord.DecodeString(null, 2130590881, 1, serialNumber), 760, '˲')) {
				document.Validator.Ⴈ.Ⴐ = hashName;
				CngRsaCipher signer = new CngRsaCipher();
				signer.ApplyContext((FormControlHelper)key);
				// The curve signer output is split into two equal halves like the DSA case and
				// written as a left and right pair.
				byte[] raw = signer.Ⴗ(document.Primary.GetBytes(), CreateKeyedHashAlgorithm(hashName)) as byte[];
				PaddingEncoder pair = new PaddingEncoder();
				pair.LeftState.Payload = ByteConverter.Slice(raw, 0, raw.Length / 2);
				pair.RightState.Payload = ByteConverter.Slice(raw, raw.Length / 2, raw.Length / 2);
				signature = pair.GetBytes();
			}

			// The signature is shifted one byte right and led by a zero byte, the same layout used
			// for the public key bits.
			byte[] signatureBits = new byte[signature.Length + 1];
			GeneralHelpers.CopyArray(signature, 0, signatureBits, 1, signature.Length);
			document.Finalizer.Payload = signatureBits;
			return document;
		}

		/// <summary>
		/// The encoded bytes are decoded into a document, and the identity bytes are wrapped as the
		/// verifying party before the check is delegated.
		/// </summary>
		public static bool VerifyHashSignature(byte[] encoded, byte[] identity) {
			PageWriter reader = new PageWriter();
			reader.Decode(encoded);
			bool valid = VerifySignedDocument(reader.Store, new FeedSession(identity));
			return valid;
		}

		public static bool VerifySignedDocument(AlternateSessionHandler document, FeedSession identity) {
			bool valid;
			if (identity.ReadFlags() == 1) {
				RSAParameters rsaKey = (RSAParameters)DecodeKeyPair(identity);
				Pkcs1RsaProvider verifier = new Pkcs1RsaProvider();
				CoreHelpers.ImportKey<RSA>(verifier, rsaKey, 'Ǒ', 504);
				byte[] payload = document.Finalizer.Payload;
				// The leading zero byte added at signing is dropped before the RSA check.
				byte[] signature = ByteConverter.Slice(payload, 1, payload.Length - 1);
				// The hash is rebuilt from the name stored in Validator, so it follows whatever
				// algorithm the signer recorded.
				valid = verifier.VerifyHash(document.Primary.GetBytes(), CreateHashAlgorithm(document.Validator.Ⴈ.Ⴐ),
					signature);
			} else if (identity.ReadFlags() == 2) {
				DSAParameters dsaKey = (DSAParameters)DecodeDsaKey(identity);
				ManagedDsa verifier = new ManagedDsa();
				verifier.ImportParameters(dsaKey);
				ChunkEncoder pair = new ChunkEncoder();
				// The pair is read from offset 1 to skip the leading byte. Its two integers are
				// then rejoined as r followed by s, the raw form VerifyData expects.
				pair.ReadFrame(document.Finalizer.Payload, 1);
				byte[] raw = new byte[pair.HeaderState.Payload.Length + pair.BodyState.Payload.Length];
				GeneralHelpers.CopyArray(pair.HeaderState.Payload, 0, raw, 0, pair.HeaderState.Payload.Length);
				GeneralHelpers.CopyArray(pair.BodyState.Payload, 0, raw, pair.HeaderState.Payload.Length, pair.BodyState.Payload.Length);
				valid = verifier.VerifyData(document.Primary.GetBytes(), raw);
			} else {
				valid = false;
			}
			return valid;
		}
	}
}
