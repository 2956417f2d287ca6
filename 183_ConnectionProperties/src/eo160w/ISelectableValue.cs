/*
 * Adds a selected flag, with getter and setter, to a value that is also dek and del.
 */
namespace eo160w
{
	internal interface ISelectableValue : dek, del, IValue
	{
		bool IsSelected();

		void SetSelected(bool value);
	}
}
