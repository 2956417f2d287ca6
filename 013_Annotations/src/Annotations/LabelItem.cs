/*
 * A label type with three constructors that hand index, text or both to LabelBase; the
 * parameterless one uses index 0.
 */
namespace Annotations
{

	internal class LabelItem : LabelBase
	{
		public LabelItem()
			: base(0)
		{
		}
		public LabelItem(int index, string text) : base(index, text)
		{
		}

		public LabelItem(string text) : base(text)
		{
		}

	}

}
