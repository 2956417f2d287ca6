/*
 * Abstract constructed element. Its children come from CreateElement and are decoded one after
 * another, and decoding can resume across partial buffers.
 */
namespace QueryRewriting
{
	internal abstract class Asn1Sequence : Asn1Object
	{
		internal ObjectList2 Elements = new ObjectList2();
		private int consumedLength = 0;

		public Asn1Sequence()
			: base()
		{
			// Default tag 49 (0x31), the SET tag; subclasses may replace it.
			Tag = 49;
		}

		public void AddElement(Asn1Object e)
		{
			Elements.Add(e);
		}

		public int ElementCount()
		{
			int e = Elements.Count;
			return e;
		}

		public Asn1Object GetElement(int e)
		{
			Asn1Object g = (Asn1Object)Elements[e];
			return g;
		}

		/// <summary>
		/// Resumes the last child if it is still incomplete, otherwise creates a new one. A child
		/// that cannot finish returns the current offset, so a later call continues it. Children
		/// skip tag validation and take on the tag they read.
		/// </summary>
		protected internal override int DecodePrimitive(byte[] e, int g)
		{
			while(!Eof)
			{
				int i = Elements.Count;
				Asn1Object h;
				if (i > 0 && !GetElement(i - 1).Eof)
				{
					h = GetElement(i - 1);
				}
				else
				{
					h = CreateElement();
					Elements.Add(h);
				}
				h.SetValidateTag(false);
				g = h.DecodeFrom(e, g);
				if (!h.Eof)
				{
					return g;
				}
				h.UseReadTag();
				g = this.AdvanceAfterElement(h.HeaderLength + h.ContentLength, e, g);
			}
			return g;
		}

		protected internal abstract Asn1Object CreateElement();

		/// <summary>
		/// Adds each finished child's header and content length to consumedLength. A definite
		/// sequence ends once that total reaches ContentLength; an indefinite one ends when two
		/// zero bytes follow, which are then consumed.
		/// </summary>
		protected internal int AdvanceAfterElement(int e, byte[] g, int h)
		{
			int i;
			consumedLength += e;
			if (Indefinite)
			{
				if (g.Length <= h + 1 || ReadUnsignedByte(g, h) != 0 || ReadUnsignedByte(g, h + 1) != 0)
				{
					return h;
				}
				Eof = true;
				h += 2;
			}
			else if (consumedLength >= ContentLength)
			{
				Eof = true;
			}
			i = h;
			return i;
		}

		public abstract override void Encode(Asn1Validator e);
	}
}
