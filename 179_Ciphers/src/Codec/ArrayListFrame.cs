/*
 * Encodes a list of pending items, each of which must be an ObjectIdentifierValue, into one
 * constructed element tagged 0x30. While decoding, it creates ObjectIdentifierValue chunks as the
 * list's elements.
 */
using System.Collections;
using MelmeTro.core.j2cs;

namespace Codec
{
	internal sealed class ArrayListFrame : BufferedDecoder
	{
		public ArrayListFrame()
		{
			outputOffset = 0x30;
		}

		public override void WriteTo(BerCodec codec)
		{
			BerCodec content = new BerCodec();
			// Any item that is not an identifier aborts the whole write with a DecodeException
			// before anything reaches codec.
			for (int index = 0; index < Pending.Size(); index++)
			{
				if (!(Pending.Get(index) is ObjectIdentifierValue))
				{
					throw new DecodeException(222, ErrorFormatter.DecodeMessage(14, 1143079874, null, 0));
				}

				((ObjectIdentifierValue) Pending.Get(index)).WriteTo(content);
			}

			content.WriteTag(outputOffset);
			codec.WriteRaw(content.ReadHeader());
		}

		protected internal override Base64Decoder CreateChunk()
		{
			object value = new ObjectIdentifierValue();
			Base64Decoder chunk = (Base64Decoder) value;
			return chunk;
		}

		static ArrayListFrame()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static int CountItems<TList>(
			TList list, char key, int salt) where TList : ArrayList
		{
			// Returns the list's count only when key XOR salt is 23; otherwise it returns 7.
			if ((key ^ salt) - 23 == 0)
			{
				return list.Count;
			}

			return 7;
		}
	}
}
