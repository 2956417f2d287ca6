/*
 * Serializes a container whose items must all be StreamProcessor objects into one encoded segment,
 * and wraps the CertLib call that adds an encoded certificate to a store.
 */
using System.Security;
using nsoftware.Sys.Internal.Public;
using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed class CertificateStoreWriter : ChildContainer
	{
		public CertificateStoreWriter()
		{
			Channel = 49;
		}

		[SecuritySafeCritical]
		static CertificateStoreWriter()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public override void Serialize(BerStream output)
		{
			BerStream stream = new BerStream();

			for (int index = 0; index < base.items.Size(); ++index)
			{
				if (!(base.items.Get(index) is StreamProcessor))
				{
					// Any item of another type aborts the whole write; earlier items went only to
					// the local stream, so output receives nothing.
					throw new TextCodecException(222, SecureBlobLoader.DecodeString(3, 1889564884, '\u001F'));
				}
				((StreamProcessor)base.items.Get(index)).Serialize(stream);
			}

			stream.SetStateLength(Channel);
			output.WriteSegment(stream.EncodeToSegment());
		}

		protected internal override FrameReader CreateChild()
		{
			object child = null;
			child = new StreamProcessor();
			return child as FrameReader;
		}

		[SecuritySafeCritical]
		internal static void AddCertificate(nint store, byte[] encodedCertificate, int length, ref nint certificateContext, char keyA, short keyB)
		{
			// certificateContext is passed by reference so the call can set it to the context of
			// the added certificate.
			CertLib.AddEncodedCertToStore(store, encodedCertificate, length, ref certificateContext);
		}
	}
}
