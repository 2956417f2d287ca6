/*
 * A label type whose only constructor passes an index and text to LabelBase.
 */
namespace Annotations
{

	internal class IndexedLabel : LabelBase
	{
		public IndexedLabel(int index, string text) : base(index, text)
		{
		}

	}

}
