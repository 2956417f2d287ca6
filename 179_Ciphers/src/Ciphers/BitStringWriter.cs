/*
 * Encodes a container whose items must all be SequenceReader objects, as one nested segment. Each
 * item serializes into a fresh BerStream, which is then given this writer's Channel (48) and
 * written into the caller's stream. CreateChild supplies a new SequenceReader for each item when
 * reading.
 */
namespace Ciphers
{
	internal sealed class BitStringWriter : ChildContainer
	{
		public BitStringWriter()
		{
			this.Channel = 48;
		}

		public override void Serialize(BerStream b)
		{
			BerStream stream = new BerStream();
			for (int i = 0; i < this.items.Size(); i++)
			{
				// A single item of any other type aborts the whole encoding, and nothing is
				// written to b.
				if (!(this.items.Get(i) is SequenceReader))
				{
					throw new TextCodecException(222, SecureBlobLoader.DecodeString(6, 1889565052, 'q'));
				}
				((SequenceReader)this.items.Get(i)).Serialize(stream);
			}
			stream.SetStateLength(this.Channel);
			b.WriteSegment(stream.EncodeToSegment());
		}

		protected internal override FrameReader CreateChild()
		{
			return new SequenceReader();
		}

		static BitStringWriter()
		{
			ResourceProvider.RegisterResourceResolver();
		}
	}
}
