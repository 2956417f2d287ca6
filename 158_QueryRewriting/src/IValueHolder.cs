/*
 * Records an owner object and tests ownership against one object or a list.
 */
namespace QueryRewriting {
	internal interface IValueHolder
	{
		void SetOwner(object owner);

		bool IsOwnedBy(object owner);

		bool IsOwnedBy(ValueList<object> owners);
	}
}
