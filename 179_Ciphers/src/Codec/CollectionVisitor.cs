/*
 * Writes every pending chunk into a temporary BerCodec, then hands that codec's header result to
 * the target codec. Chunks come from CreateChunk as BlockDecoder instances.
 */
namespace Codec
{
	internal sealed class CollectionVisitor : BufferedDecoder
	{
		public CollectionVisitor()
		{
			outputOffset = 48;
		}

		public override void WriteTo(BerCodec b)
		{
			BerCodec obj = new BerCodec();
			for (int num = 0; num < Pending.Size(); num++)
			{
				if (!(Pending.Get(num) is BlockDecoder))
				{
					// A pending item that is not a BlockDecoder throws a DecodeException before b
					// is touched.
					throw new DecodeException(222, ErrorFormatter.Ⴈ(13, 1143080352, null, 5));
				}
				((BlockDecoder)Pending.Get(num)).WriteTo(obj);
			}
			// This runs only after all chunks are written into obj, using the value set in the
			// constructor.
			obj.ReadTag(outputOffset);
			b.ReadOidArray(obj.ReadHeader());
		}

		protected internal override Base64Decoder CreateChunk()
		{
			return new BlockDecoder() as Base64Decoder;
		}
	}
}
