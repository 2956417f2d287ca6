/*
 * Decodes a constructed value into a list of children made by the subclass's CreateChild, and lets
 * callers add and read children directly. DecodeContent runs each child through XU and then calls
 * ReadEndOfContents, which adds to consumed and sets X once the content is judged complete.
 */
namespace Aggregates
{
	internal abstract class ConstructedElement : Asn1Element
	{
		private int consumed = 0;

		internal ElementList children = new ElementList();

		public ConstructedElement()
		{
			k = 49;
		}

		public abstract override void Encode(Asn1Writer outStream);

		protected internal override int DecodeContent(byte[] stream, int offset)
		{
			Asn1Element child;
			int num;
			bool count = !X;
			while (count)
			{
				int num1 = this.children.Count;
				// While the last child's X is still false it is reused rather than replaced, so a
				// decode that stopped part way resumes that same child.
				count = num1 <= 0 || GetChild(num1 - 1).X;
				if (!count)
				{
					child = GetChild(num1 - 1);
				}
				else
				{
					child = CreateChild();
					this.children.Add(child);
				}
				child.W(false);
				offset = child.XU(stream, offset);
				count = child.X;
				// The child is unfinished, so the offset reached so far is returned and a later
				// call picks up with this child.
				if (!count)
				{
					num = offset;
					return num;
				}
				child.y();
				offset = ReadEndOfContents(child.L + child.f, stream, offset);
				count = !X;
			}
			num = offset;
			return num;
		}

		protected internal abstract Asn1Element CreateChild();

		protected internal int ReadEndOfContents(int a, byte[] d, int e)
		{
			consumed += a;
			int num;
			bool gau1 = !gau;
			if (!gau1)
			{
				// With gau set, the content ends at two zero bytes, the BER end-of-contents
				// marker, which are then skipped; without it, it ends once consumed reaches f,
				// e.g. f of 10 after calls adding 4 and 6.
				gau1 = d.Length <= e + 1 || c(d, e) != 0 || c(d, e + 1) != 0;
				if (!gau1)
				{
					X = true;
					e += 2;
				}
			}
			else
			{
				gau1 = this.consumed < this.f;
				if (!gau1)
				{
					X = true;
				}
			}
			num = e;
			return num;
		}

		public void AddChild(Asn1Element a)
		{
			this.children.Add(a);
		}

		public int GetChildCount()
		{
			int count = this.children.Count;
			return count;
		}

		public Asn1Element GetChild(int a)
		{
			Asn1Element item = (Asn1Element)this.children[a];
			return item;
		}
	}
}
