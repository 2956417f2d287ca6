/*
 * Holds a span record: start, end and mark indexes plus seven text builders, most with get and set
 * pairs and tag with only a setter. The constructor runs Reset, which sets start and end to -1,
 * mark to 0, and calls a() on all seven builders. Clone gives the copy its own builders through
 * CopyOf, so text set on the copy goes into builders the source does not hold.
 */
namespace ConnectionProperties
{
	using System;

	internal sealed class SpanState : ICloneable
	{
		public SpanState()
		{
			Reset();
		}

		public void Reset()
		{
			startIndex = -1L;
			endIndex = -1L;
			markIndex = 0L;
			name.a();
			value.a();
			kind.a();
			text.a();
			tag.a();
			label.a();
			extra.a();
		}

		public string GetName()
		{
			return name.w();
		}

		public void SetName(string newName)
		{
			name.B(newName);
		}

		public string GetValue()
		{
			return value.w();
		}

		public void SetValue(string newValue)
		{
			value.B(newValue);
		}

		public long GetStartIndex()
		{
			return startIndex;
		}

		public void SetStartIndex(long index)
		{
			startIndex = index;
		}

		public string GetKind()
		{
			return kind.w();
		}

		public void SetKind(string newKind)
		{
			kind.B(newKind);
		}

		public string GetText()
		{
			return text.w();
		}

		public void SetText(string newText)
		{
			text.B(newText);
		}

		public void SetTag(string newTag)
		{
			tag.B(newTag);
		}

		public long GetEndIndex()
		{
			return endIndex;
		}

		public void SetEndIndex(long index)
		{
			endIndex = index;
		}

		public string GetLabel()
		{
			return label.w();
		}

		public void SetLabel(string newLabel)
		{
			label.B(newLabel);
		}

		public string GetExtra()
		{
			return extra.w();
		}

		public void SetExtra(string newExtra)
		{
			extra.B(newExtra);
		}

		public long GetMarkIndex()
		{
			return markIndex;
		}

		public void SetMarkIndex(long index)
		{
			markIndex = index;
		}

		/// <summary>
		/// Copy: the three indexes are copied, and each of the seven text builders is a new builder
		/// holding the source's text.
		/// </summary>
		public object Clone()
		{
			// MemberwiseClone brings over the three indexes; each builder field it copies by
			// reference is replaced in the lines that follow.
			SpanState copy = (SpanState)MemberwiseClone();
			copy.name = CopyOf(name);
			copy.value = CopyOf(value);
			copy.kind = CopyOf(kind);
			copy.text = CopyOf(text);
			copy.tag = CopyOf(tag);
			copy.label = CopyOf(label);
			copy.extra = CopyOf(extra);
			return copy;
		}

		private static TextBuilder CopyOf(TextBuilder source)
		{
			// A new builder is given the source builder's w() result, the same step DualBuffer and
			// TextPair write inline.
			TextBuilder copy = new TextBuilder();
			copy.B(source.w());
			return copy;
		}

		private long startIndex;

		private long endIndex;

		private long markIndex;

		internal static int[] LookupTable;

		private TextBuilder name = new TextBuilder();

		private TextBuilder value = new TextBuilder();

		private TextBuilder kind = new TextBuilder();

		private TextBuilder text = new TextBuilder();

		private TextBuilder tag = new TextBuilder();

		private TextBuilder label = new TextBuilder();

		private TextBuilder extra = new TextBuilder();
	}
}
