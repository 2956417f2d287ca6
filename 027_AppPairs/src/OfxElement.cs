/*
 * Base for parsed records, with static helpers that copy one named child element's text from a
 * reader into a TextBuffer. WriteElement makes the element required, and WriteOptionalElement
 * takes the flag from its caller. Both clear the target first, and WriteElementChecked does the
 * work.
 */
using App.Pairs;

namespace App.Pairs
{
	internal class OfxElement
	{
		public int GetLength(string text)
		{
			return text.Length;
		}

		protected internal static void WriteElement(OfxReader reader, string name, TextBuffer target)
		{
			OfxElement.WriteOptionalElement(reader, name, target, true);
		}

		protected internal static void WriteOptionalElement(OfxReader reader, string name, TextBuffer target, bool required)
		{
			OfxElement.WriteElementChecked(reader, name, target, required, true);
		}

		/// <summary>
		/// A missing required element throws code 2000 with a message such as Required field
		/// missing: "ACCTID". A missing optional element leaves the target as it is, which is empty
		/// after clearing. When clear is false, the read text is appended to the existing content.
		/// </summary>
		protected internal static void WriteElementChecked(OfxReader reader, string name, TextBuffer target, bool required, bool clear)
		{
			if (clear)
			{
				target.i("");
			}
			if (!reader.G(name))
			{
				if (required)
				{
					TextBuffer message = new TextBuffer();
					message.i("Required field missing: \"");
					message.B(name);
					message.B("\".");
					throw new OfxException(2000, message.R());
				}
			}
			else
			{
				reader.oL(name);
				target.B(reader.IM());
				reader.oL("..");
			}
		}

		/// <summary>
		/// MemberwiseClone copies references, so the clone shares its TextBuffer fields with the
		/// original.
		/// </summary>
		public virtual object Clone()
		{
			return base.MemberwiseClone();
		}
	}
}
