/*
 * Parses a BER certificate sequence into the fields inherited from SettingsLoaderBase. Initialize
 * compacts the data, skips a leading integer and stores the next element as Target. It then reads
 * an optional descriptor element, marked by bit 32 with low nibble 0, followed by an optional
 * segment element, marked by bit 32 with low nibble 1. Only the segment element sets Source and
 * triggers LoadSettings with the password. ReadStructure decodes a nested sequence into a
 * SessionContext. That context is built from an algorithm record, a credential with optional extra
 * bytes, two halves of a split body, a value and a version.
 */
using System;
using System.IO;

namespace Codec
{
	/// <summary>Represents a DER encoded X509 certificate with its own private key.</summary>
	internal class CertificateReader : SettingsLoaderBase
	{
		protected internal CertificateReader()
		{
		}

		/// <summary>Constructs a Certificate from the given bytes.</summary>
		/// <param name="data">DER encoded X.509 certificate.</param>
		/// <param name="password">Password used to decrypt an existing private key.</param>
		public CertificateReader(byte[] data, string password)
		{
			this.Initialize(data, password, null);
		}

		/// <summary>
		/// Each ReadAllBytes consumes the next element in sequence, so these reads must stay in
		/// this order.
		/// </summary>
		protected internal static SessionContext ReadStructure(byte[] data)
		{
			BerCodec reader = new BerCodec(data);
			reader.ReadInt();

			BerCodec algorithmReader = new BerCodec(reader.ReadAllBytes());
			algorithmReader.ReadOidArray();
			BitReader algorithm = new BitReader(1, algorithmReader.ReadAllBytes());
			RecordView record = new RecordView(algorithm);

			BerCodec keyReader = new BerCodec(reader.ReadAllBytes());
			BitReader firstValue = new BitReader(1, keyReader.ReadAllBytes());
			BitReader secondValue = new BitReader(1, keyReader.ReadAllBytes());
			byte[] extra = null;
			if (!keyReader.IsAtEnd())
			{
				// The extra bytes are read only when the key sequence has a third element;
				// otherwise Credential receives null.
				extra = (byte[])keyReader.ReadBoolean();
			}
			Credential credential = new Credential(record, firstValue, secondValue, extra);

			byte[] body = reader.ReadAllBytes() as byte[];
			// The halves are sized for a body with one byte more than twice the half length; a
			// 65-byte body, for example, gives two 32-byte halves.
			int half = (body.Length - 1) / 2;
			byte[] firstHalf = new byte[half];
			byte[] secondHalf = new byte[half];
			SignatureWriter.SplitHalves(body, ref firstHalf, ref secondHalf);
			Bounds bounds = new Bounds(new BitReader(1, firstHalf), new BitReader(1, secondHalf));

			BitReader value = new BitReader(1, reader.ReadAllBytes());
			// The version defaults to 1 when the sequence ends after the value.
			int version = 1;
			if (!reader.IsAtEnd())
			{
				version = reader.ReadInt();
			}
			return new SessionContext(credential, bounds, value, version);
		}

		/// <summary>
		/// The code may be null when called from the public constructor, and it is replaced
		/// whenever a descriptor element is present.
		/// </summary>
		protected internal void Initialize(byte[] data, string password, string code)
		{
			BerCodec reader = new BerCodec(data);
			try
			{
				reader.Compact();
				reader.ReadInt();
			}
			catch (Exception)
			{
				throw new DecodeException(280, CollectionVisitor.DecodeString(1539194018, 6, 1, 'å') as string);
			}
			try
			{
				Target = new BitReader(1, reader.ReadAllBytes());
			}
			catch (Exception)
			{
				throw new DecodeException(280, CollectionVisitor.DecodeString(1539194019, 4, 0, 'õ') as string);
			}

			// When only Target is present, the method returns and leaves Descriptor and Source
			// unset.
			if (reader.IsAtEnd())
			{
				return;
			}
			object element = reader.ReadAllBytes();
			// The descriptor branch runs only for a byte array whose current byte has bit 32 set
			// and a low nibble of 0.
			if (element is byte[] && (reader.ReadCurrentByte() & 32) == 32 && (reader.ReadCurrentByte() & 15) == 0)
			{
				BerCodec descriptorReader = new BerCodec(element as byte[]);
				if ((descriptorReader.PeekByte() & 16) == 16)
				{
					Descriptor = ReadStructure(descriptorReader.ReadAllBytes());
					code = SignatureWriter.Encode(SettingsLoaderBase.ResolveCode(Descriptor));
				}
				else
				{
					code = descriptorReader.ReadOid();
					Descriptor = SettingsLoaderBase.ParseDescriptor(code);
				}
				// If the descriptor was the last element, the method stops before reading
				// segments.
				if (reader.IsAtEnd())
				{
					return;
				}
				element = reader.ReadAllBytes();
			}

			// The segment element must come after any descriptor and have low nibble 1; otherwise
			// LoadSettings is never called and the password goes unused.
			if (element is byte[] && (reader.ReadCurrentByte() & 32) == 32 && (reader.ReadCurrentByte() & 15) == 1)
			{
				BerCodec segmentReader = new BerCodec((byte[])element);
				Source = SettingsLoaderBase.ParseSegments(segmentReader.ReadBoolean(), code);
				LoadSettings(password);
			}
		}

		static CertificateReader()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static void FlushOutput<T0>(T0 stream, int key, short check) where T0 : Stream
		{
			// The stream is flushed only when check XOR key equals 29.
			if ((check ^ key) - 29 == 0)
			{
				stream.Flush();
			}
		}

		internal static void AddCertificateToStore(IntPtr store, byte[] encoded, int length, ref IntPtr context, short key, char check)
		{
			// The certificate is added to the store only when key XOR check equals 83; otherwise
			// context is left as passed in.
			if ((key ^ check) - 83 == 0)
			{
				nsoftware.Sys.Internal.Public.CertLib.AddEncodedCertToStore(store, encoded, length, ref context);
			}
		}
	}
}
