/*
 * Serializes a container whose items must all be PathWriter objects, encoding them into a nested
 * stream that is written to the caller's stream as one segment.
 */
using System.Security;

using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed class ItemWriter : ChildContainer
	{
		public ItemWriter()
		{
			// Unlike the sibling writers, which use 49, this container passes 48 to
			// SetStateLength.
			Channel = 48;
		}

		[SecuritySafeCritical]
		static ItemWriter()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public override void Serialize(BerStream output)
		{
			BerStream stream = new BerStream();
			
			for (int index = 0; index < base.items.Size(); ++index)
			{
				if (!(base.items.Get(index) is PathWriter))
				{
					throw new TextCodecException(222, SecureBlobLoader.DecodeString(2, 1889564791, '\u00c1'));
				}
				((PathWriter)base.items.Get(index)).Serialize(stream);
			}

			stream.SetStateLength(Channel);
			output.WriteSegment((stream as BerStream).EncodeToSegment());
		}

		protected internal override FrameReader CreateChild()
		{
			object child = null;
			child = new PathWriter();
			return child as FrameReader;
		}
	}
}
