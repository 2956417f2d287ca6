/*
 * Holds seven public readonly fields: a string, five ints and a bool. Being readonly, they can be
 * assigned only during construction.
 */
namespace QueryRewriting
{
	internal sealed class RecordLayout
	{
		public readonly string TextField;

		public readonly int TagField;

		public readonly int WidthField;

		public readonly int FlagsField;

		public readonly int IndexField;

		public readonly int MarkField;

		public readonly bool ValidField;
	}
}
