/*
 * Base class of the parsed OFX elements, supplying the shared helper that copies one child
 * element's text into a buffer, plus a shallow memberwise Clone.
 */
namespace OfxStatements
{
	internal class OfxElement
	{
		public int MeasureText(string a)
        {
			int b = a.Length;
			return b;
		}

		protected internal static void WriteElement(OfxReader a, string b, TextBuffer c)
        {
			OfxElement.WriteElement(a, b, c, true);
		}
		protected internal static void WriteElement(OfxReader a, string b, TextBuffer c, bool d)
        {
			OfxElement.WriteElement(a, b, c, d, true);
		}
		/// <summary>
		/// d is the required flag and e the clear flag, and the shorter overloads default both to
		/// true. The child's text is appended and the reader moves back up, so it ends where it
		/// started. A missing child throws OfxException 2000 naming the tag when d is true;
		/// otherwise the buffer stays as cleared or as it was.
		/// </summary>
		protected internal static void WriteElement(OfxReader a, string b, TextBuffer c, bool d, bool e)
        {
			bool h = e;
			if (h)
			{
				c.Set("");
			}
			h = a.HasElement(b);
			if (h)
			{
				a.MoveTo(b);
				c.Append(a.GetText());
				a.MoveTo("..");
			}
			else
			{
				h = d;
				if (h)
				{
					TextBuffer f = new TextBuffer();
					f.Set("Required field missing: \"");
					f.Append(b);
					f.Append("\".");
					throw new OfxException(2000, f.GetString());
				}
			}
		}
		public virtual object Clone()
        {
			object a = this.MemberwiseClone();
			return a;
		}
	}
}
