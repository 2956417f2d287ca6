/*
 * Contract for a value that can be read and set, tested for null, compared with another IValue,
 * tied to a column, and asked for its absolute row.
 */
namespace eo160w
{
	internal interface IValue
	{
		object GetValue();

		void SetColumn(object value);

		void SetValue(object value);

		bool IsNull();

		int CompareTo(IValue other);

		int GetAbsoluteRow();
	}
}
