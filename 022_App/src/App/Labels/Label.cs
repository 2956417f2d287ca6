/*
 * A sealed label type whose constructor passes id and text to LabelBase, adding nothing else.
 */
namespace App.Labels
{
	internal sealed class Label : LabelBase
	{
		public Label(int id, string text)
			: base(id, text)
		{
		}
	}
}
