/*
 * Value cell with raw object access, a null test, comparison with another item, and a type code
 * and scale.
 */
namespace DataProvider
{
	internal interface IListItem
	{
		object GetRawValue();
		void SetRawValue(object value);
		void ClearRawValue(object value);
		bool IsNull();
		int CompareTo(IListItem other);
		int GetTypeCode();
		int GetScale();
	}
}
